/*
 * Gives out one shared instance of each standard value parser through static properties. The first
 * property access creates the holder object, whose field initializers build every parser at once.
 * Later accesses reuse that holder, so each property always returns the same instance to every
 * caller. The integer parsers span their type's full range, so they reject only text that fails to
 * parse or overflows.
 */
using System;

namespace Vector.ValidationFramework
{
   /// <summary>
   /// Implements standard <see cref="T:IValueParser"/>s.
   /// 
   /// Singleton.
   /// 
   /// Example:
   /// <example>
   /// <code language="cs">
   /// // returns an IValueParser for int32
   /// myParser = StandardValueParsers.Int32;
   /// myParser.ParseValue("123", out value);
   /// </code>
   /// </example>
   /// </summary>
   public class StandardValueParsers
   {
      #region Singleton

      /// <summary>
      /// Private so that the only instance is the one GetSingleton creates.
      /// </summary>
      private StandardValueParsers()
      {
      }

      /// <summary>
      /// Null until the first property access and never reset afterward.
      /// </summary>
      private static StandardValueParsers singleton;

      private static StandardValueParsers GetSingleton()
      {
         if (singleton == null)
         {
            singleton = new StandardValueParsers();
         }
         return singleton;
      }

      /// <summary>
      /// Shared by every caller: setting StringForTrue or StringForFalse on
      /// StandardValueParsers.Boolean changes parsing and FormatErrorText for all its users.
      /// </summary>
      private VP_Boolean vp_Boolean = new VP_Boolean();
      /// <summary>
      /// Bounds equal the full sbyte range, so only text that sbyte.TryParse rejects fails; the
      /// same holds for each integer field below.
      /// </summary>
      private VP_Int8 vp_Int8 = new VP_Int8(sbyte.MinValue, sbyte.MaxValue);
      private VP_UInt8 vp_UInt8 = new VP_UInt8(byte.MinValue, byte.MaxValue);
      /// <summary>
      /// Hex variants accept the same full range, e.g. "0xFF" or "ff" both parse to 255.
      /// </summary>
      private VP_UInt8_Hex vp_UInt8_Hex = new VP_UInt8_Hex(byte.MinValue, byte.MaxValue);
      private VP_Int16 vp_Int16 = new VP_Int16(short.MinValue, short.MaxValue);
      private VP_UInt16 vp_UInt16 = new VP_UInt16(ushort.MinValue, ushort.MaxValue);
      private VP_UInt16_Hex vp_UInt16_Hex = new VP_UInt16_Hex(ushort.MinValue, ushort.MaxValue);
      private VP_Int32 vp_Int32 = new VP_Int32(int.MinValue, int.MaxValue);
      private VP_UInt32 vp_UInt32 = new VP_UInt32(uint.MinValue, uint.MaxValue);
      private VP_UInt32_Hex vp_UInt32_Hex = new VP_UInt32_Hex(uint.MinValue, uint.MaxValue);
      private VP_Int64 vp_Int64 = new VP_Int64(long.MinValue, long.MaxValue);
      private VP_UInt64 vp_UInt64 = new VP_UInt64(ulong.MinValue, ulong.MaxValue);
      private VP_UInt64_Hex vp_UInt64_Hex = new VP_UInt64_Hex(ulong.MinValue, ulong.MaxValue);
      /// <summary>
      /// No bounds: accepts whatever double.TryParse accepts.
      /// </summary>
      private VP_Double vp_Double = new VP_Double();
      /// <summary>
      /// Accepts every string, so parsing through it never fails.
      /// </summary>
      private VP_String vp_String = new VP_String();

      #endregion

      #region Members

      public static VP_Boolean Boolean { get { return (GetSingleton().vp_Boolean); } }

      public static VP_Int8 Int8 { get { return (GetSingleton().vp_Int8); } }
      public static VP_UInt8 UInt8 { get { return (GetSingleton().vp_UInt8); } }
      public static VP_UInt8_Hex UInt8_Hex { get { return (GetSingleton().vp_UInt8_Hex); } }

      public static VP_Int16 Int16 { get { return (GetSingleton().vp_Int16); } }
      public static VP_UInt16 UInt16 { get { return (GetSingleton().vp_UInt16); } }
      public static VP_UInt16_Hex UInt16_Hex { get { return (GetSingleton().vp_UInt16_Hex); } }

      public static VP_Int32 Int32 { get { return (GetSingleton().vp_Int32); } }
      public static VP_UInt32 UInt32 { get { return (GetSingleton().vp_UInt32); } }
      public static VP_UInt32_Hex UInt32_Hex { get { return (GetSingleton().vp_UInt32_Hex); } }

      public static VP_Int64 Int64 { get { return (GetSingleton().vp_Int64); } }
      public static VP_UInt64 UInt64 { get { return (GetSingleton().vp_UInt64); } }
      public static VP_UInt64_Hex UInt64_Hex { get { return (GetSingleton().vp_UInt64_Hex); } }

      public static VP_Double Double { get { return (GetSingleton().vp_Double); } }

      public static VP_String String { get { return (GetSingleton().vp_String); } }

      #endregion
   }
}
