/*
 * Parses text into typed values for validation, with one class per target type. Each ParseValue
 * returns true only when the text converts and, for bounded parsers, lies within that instance's
 * range. Every parser derives from ValueParserBase and fills FormatErrorText from a resource
 * string carrying its own bounds or accepted strings, so the text matches the rule being enforced.
 * VP_Boolean also rebuilds that text when its strings change. Decimal integer parsers use TryParse
 * with the default style and culture, while the _Hex variants strip an optional 0x/0X prefix and
 * parse hex digits. VP_DoubleWithRangeCheck adds optional bounds, each inclusive or exclusive.
 */
using System;
using System.Globalization;

namespace Vector.ValidationFramework
{
   #region ValueParserBase

   /// <summary>
   /// Common base that only carries FormatErrorText; the parsing itself comes from each subclass's
   /// ParseValue.
   /// </summary>
   public abstract class ValueParserBase
   {
      /// <summary>
      /// The setter is protected, so only subclasses assign it, each in its constructor, and the
      /// text reflects the bounds or strings that instance was built with.
      /// </summary>
      public string FormatErrorText { get; protected set; }
   }

   #endregion

   #region VP_Boolean

   /// <summary>
   /// Accepts exactly two strings, one per bool value; anything else fails.
   /// </summary>
   public class VP_Boolean : ValueParserBase, IValueParser<bool>
   {
      #region Constructor

      /// <summary>
      /// Constructor
      /// </summary>
      public VP_Boolean()
      {
         // Built from the default strings so the text is set before any setter runs.
         UpdateFormatErrorText();
      }

      #endregion

      #region Properties and Members

      public string StringForTrue
      {
         get
         {
            return (stringForTrue);
         }
         set
         {
            stringForTrue = value;
            // Rebuilds the error text so it names the new accepted string; without this
            // FormatErrorText would keep showing the old one.
            UpdateFormatErrorText();
         }
      }

      public string StringForFalse
      {
         get
         {
            return (stringForFalse);
         }
         set
         {
            stringForFalse = value;
            UpdateFormatErrorText();
         }
      }

      #endregion

      #region Implementation

      private void UpdateFormatErrorText()
      {
         // The true string is the first format argument and the false string the second.
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Boolean_FormatError, stringForTrue, stringForFalse);
      }

      private string stringForTrue = "True";
      private string stringForFalse = "False";

      #endregion

      #region IValueParser<bool> implementation

      public bool ParseValue(string valueIn, out bool valueOut)
      {
         // Plain == is an ordinal, case-sensitive comparison: with the defaults "True" gives true,
         // but "true" or " True" fails. If both strings are equal, the true branch wins because it
         // is checked first.
         if (valueIn == StringForTrue)
         {
            valueOut = true;
            return (true);
         }
         if (valueIn == StringForFalse)
         {
            valueOut = false;
            return (true);
         }
         // An out parameter must be assigned on every path, so failure still yields false; callers
         // must check the return value, not valueOut.
         valueOut = false;
         return (false);
      }

      #endregion
   }

   #endregion

   #region VP_Int8

   /// <summary>
   /// Signed 8-bit parser with an inclusive range; the integer parsers below follow the same
   /// pattern for their types.
   /// </summary>
   public class VP_Int8 : ValueParserBase, IValueParser<sbyte>
   {
      #region Constructor

      /// <summary>
      /// Defaults cover the whole sbyte range. A min greater than max makes every input fail.
      /// </summary>
      public VP_Int8(sbyte min = SByte.MinValue, sbyte max = SByte.MaxValue)
      {
         mMin = min;
         mMax = max;
         // mMin and mMax are the format arguments, so the text states this instance's range.
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Int8_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<sbyte> implementation

      public bool ParseValue(string valueIn, out sbyte valueOut)
      {
         // TryParse uses the default integer style and current culture, so surrounding whitespace
         // and a leading sign are allowed. Example with min 0 and max 100: "50" passes; "-5"
         // parses but fails the range test, returning false with valueOut still -5; "200"
         // overflows sbyte, so TryParse itself fails.
         if ((sbyte.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      /// <summary>
      /// Readonly: the range is fixed at construction, matching the FormatErrorText built then.
      /// </summary>
      private readonly sbyte mMin;
      private readonly sbyte mMax;

      #endregion
   }

   #endregion

   #region VP_UInt8

   /// <summary>
   /// Unsigned 8-bit decimal parser; same flow as VP_Int8.
   /// </summary>
   public class VP_UInt8 : ValueParserBase, IValueParser<byte>
   {
      #region Constructor

      public VP_UInt8(byte min = Byte.MinValue, byte max = Byte.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt8_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<byte> implementation

      public bool ParseValue(string valueIn, out byte valueOut)
      {
         // A negative number such as "-1" is rejected by byte.TryParse itself, before the range
         // test.
         if ((byte.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly byte mMin;
      private readonly byte mMax;

      #endregion
   }

   #endregion

   #region VP_UInt8_Hex

   /// <summary>
   /// Hex variant of VP_UInt8 with the same range rules but hex digit syntax.
   /// </summary>
   public class VP_UInt8_Hex : ValueParserBase, IValueParser<byte>
   {
      #region Constructor

      public VP_UInt8_Hex(byte min = Byte.MinValue, byte max = Byte.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt8_Hex_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<byte> implementation

      public bool ParseValue(string valueIn, out byte valueOut)
      {
         // valueIn must not be null, because ToUpper is called on it. ToUpper lets a single test
         // catch both "0x" and "0X"; HexNumber parsing does not accept the prefix, so it is cut
         // off first.
         if (valueIn.ToUpper().StartsWith("0X"))
         {
            // "0x" or "0X" prefix removal
            valueIn = valueIn.Substring(2);
         }
         // HexNumber allows hex digits and surrounding whitespace but no sign. Example: "0x1F"
         // becomes "1F" and parses to 31; "0x" alone leaves an empty string and fails; "100" is
         // 256 and overflows byte.
         if ((byte.TryParse(valueIn, System.Globalization.NumberStyles.HexNumber, null, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly byte mMin;
      private readonly byte mMax;

      #endregion
   }

   #endregion

   #region VP_Int16

   /// <summary>
   /// Signed 16-bit decimal parser; same flow as VP_Int8.
   /// </summary>
   public class VP_Int16 : ValueParserBase, IValueParser<short>
   {
      #region Constructor

      public VP_Int16(short min = Int16.MinValue, short max = Int16.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Int16_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<short> implementation

      public bool ParseValue(string valueIn, out short valueOut)
      {
         // With min -10 and max 10, "10" passes because both bounds are inclusive, while "11"
         // fails the range test.
         if ((short.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly short mMin;
      private readonly short mMax;

      #endregion
   }

   #endregion

   #region VP_UInt16

   /// <summary>
   /// Unsigned 16-bit decimal parser; same flow as VP_UInt8.
   /// </summary>
   public class VP_UInt16 : ValueParserBase, IValueParser<UInt16>
   {
      #region Constructor

      public VP_UInt16(ushort min = UInt16.MinValue, ushort max = UInt16.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt16_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<UInt16> implementation

      public bool ParseValue(string valueIn, out UInt16 valueOut)
      {
         if ((UInt16.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly UInt16 mMin;
      private readonly UInt16 mMax;

      #endregion
   }

   #endregion

   #region VP_UInt16_Hex

   /// <summary>
   /// Hex variant of VP_UInt16; prefix handling matches VP_UInt8_Hex.
   /// </summary>
   public class VP_UInt16_Hex : ValueParserBase, IValueParser<UInt16>
   {
      #region Constructor

      public VP_UInt16_Hex(ushort min = UInt16.MinValue, ushort max = UInt16.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt16_Hex_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<UInt16> implementation

      public bool ParseValue(string valueIn, out UInt16 valueOut)
      {
         if (valueIn.ToUpper().StartsWith("0X"))
         {
            // "0x" or "0X" prefix removal
            valueIn = valueIn.Substring(2);
         }
         // Example: "0xFFFF" and "ffff" both give 65535, the largest value; "10000" overflows and
         // fails.
         if ((UInt16.TryParse(valueIn, System.Globalization.NumberStyles.HexNumber, null, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly UInt16 mMin;
      private readonly UInt16 mMax;

      #endregion
   }

   #endregion

   #region VP_Int32

   /// <summary>
   /// Signed 32-bit decimal parser; StandardValueParsers.Int32 uses the full int range.
   /// </summary>
   public class VP_Int32 : ValueParserBase, IValueParser<int>
   {
      #region Constructor

      public VP_Int32(int min = Int32.MinValue, int max = Int32.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Int32_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<int> implementation

      public bool ParseValue(string valueIn, out int valueOut)
      {
         // Both bounds are inclusive; with the default full range, only a parse failure or
         // overflow makes this false.
         if ((int.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly int mMin;
      private readonly int mMax;

      #endregion
   }

   #endregion

   #region VP_UInt32

   /// <summary>
   /// Unsigned 32-bit decimal parser; same flow as VP_UInt8.
   /// </summary>
   public class VP_UInt32 : ValueParserBase, IValueParser<UInt32>
   {
      #region Constructor

      public VP_UInt32(uint min = UInt32.MinValue, uint max = UInt32.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt32_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<UInt32> implementation

      public bool ParseValue(string valueIn, out UInt32 valueOut)
      {
         if ((UInt32.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly UInt32 mMin;
      private readonly UInt32 mMax;

      #endregion
   }

   #endregion

   #region VP_UInt32_Hex

   /// <summary>
   /// Hex variant of VP_UInt32; prefix handling matches VP_UInt8_Hex.
   /// </summary>
   public class VP_UInt32_Hex : ValueParserBase, IValueParser<UInt32>
   {
      #region Constructor

      public VP_UInt32_Hex(uint min = UInt32.MinValue, uint max = UInt32.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt32_Hex_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<UInt32> implementation

      public bool ParseValue(string valueIn, out UInt32 valueOut)
      {
         // Only one leading prefix is removed, so "0x0x1" becomes "0x1" and then fails hex
         // parsing.
         if (valueIn.ToUpper().StartsWith("0X"))
         {
            // "0x" or "0X" prefix removal
            valueIn = valueIn.Substring(2);
         }
         // Example: "0xFFFFFFFF" gives 4294967295; any larger value overflows and fails.
         if ((UInt32.TryParse(valueIn, System.Globalization.NumberStyles.HexNumber, null, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly UInt32 mMin;
      private readonly UInt32 mMax;

      #endregion
   }

   #endregion

   #region VP_Int64

   /// <summary>
   /// Signed 64-bit decimal parser; same flow as VP_Int8.
   /// </summary>
   public class VP_Int64 : ValueParserBase, IValueParser<long>
   {
      #region Constructor

      public VP_Int64(long min = Int64.MinValue, long max = Int64.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Int64_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<int64> implementation

      public bool ParseValue(string valueIn, out long valueOut)
      {
         if ((long.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly long mMin;
      private readonly long mMax;

      #endregion
   }

   #endregion

   #region VP_UInt64

   /// <summary>
   /// Unsigned 64-bit decimal parser; same flow as VP_UInt8.
   /// </summary>
   public class VP_UInt64 : ValueParserBase, IValueParser<UInt64>
   {
      #region Constructor

      public VP_UInt64(ulong min = UInt64.MinValue, ulong max = UInt64.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt64_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<UInt64> implementation

      public bool ParseValue(string valueIn, out UInt64 valueOut)
      {
         if ((UInt64.TryParse(valueIn, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly UInt64 mMin;
      private readonly UInt64 mMax;

      #endregion
   }

   #endregion

   #region VP_UInt64_Hex

   /// <summary>
   /// Hex variant of VP_UInt64; prefix handling matches VP_UInt8_Hex.
   /// </summary>
   public class VP_UInt64_Hex : ValueParserBase, IValueParser<UInt64>
   {
      #region Constructor

      public VP_UInt64_Hex(ulong min = UInt64.MinValue, ulong max = UInt64.MaxValue)
      {
         mMin = min;
         mMax = max;
         FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_UInt64_Hex_FormatError, mMin, mMax);
      }

      #endregion

      #region IValueParser<UInt64> implementation

      public bool ParseValue(string valueIn, out UInt64 valueOut)
      {
         if (valueIn.ToUpper().StartsWith("0X"))
         {
            // "0x" or "0X" prefix removal
            valueIn = valueIn.Substring(2);
         }
         // "0xFFFFFFFFFFFFFFFF" gives ulong.MaxValue; any larger value overflows and fails.
         if ((UInt64.TryParse(valueIn, System.Globalization.NumberStyles.HexNumber, null, out valueOut)) && (valueOut >= mMin) && (valueOut <= mMax))
         {
            return (true);
         }
         return (false);
      }

      #endregion

      #region Implementation

      private readonly UInt64 mMin;
      private readonly UInt64 mMax;

      #endregion
   }

   #endregion

   #region VP_Double

   /// <summary>
   /// Double parser without bounds; its error text is the plain resource string with no arguments.
   /// </summary>
   public class VP_Double : ValueParserBase, IValueParser<double>
   {
      #region Constructor

      public VP_Double()
      {
         FormatErrorText = Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatError;
      }

      #endregion

      #region IValueParser<double> implementation

      public bool ParseValue(string valueIn, out double valueOut)
      {
         // Uses the default style and current culture: the decimal and thousands separators follow
         // the culture, exponents are allowed, and the culture's NaN and infinity symbols also
         // parse.
         return (double.TryParse(valueIn, out valueOut));
      }

      #endregion
   }

   #endregion

   #region VP_DoubleWithRangeCheck

   /// <summary>
   /// Double parser whose lower and upper bounds are enabled independently, each inclusive or
   /// exclusive.
   /// </summary>
   public class VP_DoubleWithRangeCheck : ValueParserBase, IValueParser<double>
   {
      #region Constructor

      /// <summary>
      /// Setting checkMin or checkMax to false ignores that bound and its included flag entirely.
      /// </summary>
      public VP_DoubleWithRangeCheck(
         double min,
         double max,
         bool minValueIncluded = true,
         bool maxValueIncluded = true,
         bool checkMin = true,
         bool checkMax = true)
      {
         // initialize values
         mMin = min;
         mMax = max;
         mMinValueIncluded = minValueIncluded;
         mMaxValueIncluded = maxValueIncluded;
         mCheckMin = checkMin;
         mCheckMax = checkMax;

         // The plain message is the fallback and stays when both checks are off, since no branch
         // below matches that case.
         FormatErrorText = Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatError;
         // Chooses the message from which bounds are active and which are inclusive, passing only
         // the active bounds as arguments. For example, only max active and inclusive picks the
         // SmallerEqual text with mMax.
         if ((!mCheckMin) && (mCheckMax))
         {
            // min value (not) allowed
            if (mMaxValueIncluded)
            {
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_SmallerEqual, mMax);
            }
            else
            {
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_Smaller, mMax);
            }
         }
         else if ((mCheckMin) && (!mCheckMax))
         {
            // max value (not) allowed
            if (mMinValueIncluded)
            {
               // Only the lower bound is active here, so mMin is the sole argument.
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_GreaterEqual, mMin);
            }
            else
            {
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_Greater, mMin);
            }
         }
         else if ((mCheckMin) && (mCheckMax))
         {
            // range check
            if ((!mMinValueIncluded) && (!mMaxValueIncluded))
            {
               // With both bounds active, each of the four inclusive/exclusive combinations
               // selects its own text, with mMin then mMax as arguments.
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_SmallerGreater, mMin, mMax);
            }
            else if ((!mMinValueIncluded) && (mMaxValueIncluded))
            {
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_SmallerGreaterEqual, mMin, mMax);
            }
            else if ((mMinValueIncluded) && (!mMaxValueIncluded))
            {
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_SmallerEqualGreater, mMin, mMax);
            }
            else if ((mMinValueIncluded) && (mMaxValueIncluded))
            {
               FormatErrorText = string.Format(Vector.ValidationFrameworkResources.StringResources.VP_Double_FormatErrorWithRange_SmallerEqualGreaterEqual, mMin, mMax);
            }
         }
      }

      #endregion

      #region IValueParser<double> implementation

      public bool ParseValue(string valueIn, out double valueOut)
      {
         // Text that does not parse fails before any bound is examined.
         if (double.TryParse(valueIn, out valueOut))
         {
            // The lower bound is skipped when not checked; otherwise the test is >= or > according
            // to mMinValueIncluded. Any comparison with NaN is false, so NaN fails whenever a
            // bound is checked but passes when neither is.
            if (!mCheckMin || (mMinValueIncluded ? (valueOut >= mMin) : (valueOut > mMin)))
            {
               // The exclusive upper test applies only when the bound is checked; the else branch
               // covers both an unchecked bound and an inclusive one.
               if (mCheckMax && !mMaxValueIncluded)
               {
                  // Example with min 0 inclusive and max 10 exclusive: "0" returns true, "9.99"
                  // returns true and "10" returns false.
                  return (valueOut < mMax);
               }
               else
               {
                  // With checkMax false, any value that passes the lower test is accepted,
                  // infinity included.
                  return (!mCheckMax || valueOut <= mMax);
               }
            }
         }
         // Reached on a parse failure or a value below the lower bound; valueOut then holds 0 or
         // the parsed number.
         return (false);
      }

      #endregion

      #region Implementation

      private readonly double mMin;
      private readonly double mMax;
      private readonly bool mMinValueIncluded;
      private readonly bool mMaxValueIncluded;
      private readonly bool mCheckMin;
      private readonly bool mCheckMax;

      #endregion
   }

   #endregion

   #region VP_String

   /// <summary>
   /// Identity parser that hands the input through unchanged.
   /// </summary>
   public class VP_String : ValueParserBase, IValueParser<string>
   {
      #region Constructor

      public VP_String()
      {
         FormatErrorText = Vector.ValidationFrameworkResources.StringResources.VP_String_FormatError;
      }

      #endregion

      #region IValueParser<string> implementation

      public bool ParseValue(string valueIn, out string valueOut)
      {
         // always OK
         valueOut = valueIn;
         // Null and empty input are passed through as they are and still count as success.
         return (true);
      }

      #endregion
   }

   #endregion
}
