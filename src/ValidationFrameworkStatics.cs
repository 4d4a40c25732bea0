using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Vector.ValidationFramework
{
   static internal class GUIValidatorUtil
   {
      /// <summary>
      /// Throws instead of using Debug.Assert, so the check also runs in release builds.
      /// </summary>
      internal static void ApplicationAssert(bool conditionResult, string assertString)
      {
         if (!conditionResult)
            throw new ApplicationException(assertString);
      }

      // 64 bit handle: 
      // high 32 bit: hash code of string
      // low 32 bit: hash code of modelElementObject only!! 
      // to determine whether the internal, 64-bit modelElementHandle belongs to
      // modelElementObject.
      internal static long GenerateInternalModelElementHandle(object modelElementObject, string propertyHandle)
      {
         // string.GetHashCode is not guaranteed to be stable across processes or runtime versions,
         // so handles are meaningful only within the running process. A null propertyHandle throws
         // here.
         int propertyHashCode = propertyHandle.GetHashCode();
         // The identity hash ignores any Equals or GetHashCode override, so two equal but distinct
         // objects get different handles.
         int objectHashCode = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(modelElementObject);

         return (GenerateInternalModelElementHandle(objectHashCode, propertyHashCode));
      }

      internal static long GenerateInternalModelElementHandle(object modelElementObject, int propertyHandle)
      {
         int objectHashCode = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(modelElementObject);

         return (GenerateInternalModelElementHandle(objectHashCode, propertyHandle));
      }

      /// <summary>
      /// Example: propertyHashCode = 1 and objectHashCode = -1 give 0x00000001_FFFFFFFF. The mask
      /// keeps a negative objectHashCode from sign-extending over the high half.
      /// </summary>
      private static long GenerateInternalModelElementHandle(int objectHashCode, int propertyHashCode)
      {
         long ret = propertyHashCode;
         ret <<= 32;
         ret |= (((long)objectHashCode) & 0xFFFFFFFF);

         return (ret);
      }

      /// <summary>
      /// Compares only the low 32 bits, so an unrelated object with a colliding identity hash also
      /// matches.
      /// </summary>
      internal static bool BelongsInternalModelElementHandleToObject(long internalModelElementHandle, object modelObject)
      {
         int objectHashCode = System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(modelObject);

         // low 32 bit contain hashcode of modelObject
         int objectHashCodeInHandle = (int)(internalModelElementHandle & 0xFFFFFFFF);

         return (objectHashCode == objectHashCodeInHandle);
      }
   }

   public class ModelElementCollection
   {
      #region Constructors

      public static ModelElementCollection Create(object modelElementObject, string propertyHandle)
      {
         ModelElementCollection elementCollection = new ModelElementCollection();

         elementCollection.AddModelElement(modelElementObject, propertyHandle);

         return (elementCollection);
      }

      public static ModelElementCollection Create(object modelElementObject, int propertyHandle)
      {
         ModelElementCollection elementCollection = new ModelElementCollection();

         elementCollection.AddModelElement(modelElementObject, propertyHandle);

         return (elementCollection);
      }

      #endregion

      // methods
      public void AddModelElement(object modelElementObject, string propertyHandle)
      {
         modelElementHandles.Add(GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, propertyHandle));
      }

      public void AddModelElement(object modelElementObject, int propertyHandle)
      {
         modelElementHandles.Add(GUIValidatorUtil.GenerateInternalModelElementHandle(modelElementObject, propertyHandle));
      }

      internal IEnumerable<long> GetInternalModelElementHandles()
      {
         return (modelElementHandles);
      }

      // member variables
      private List<long> modelElementHandles = new List<long>();
   }

   // Implementation of ValidationFrameworkStatics

   internal class RunBlockInCriticalSection : IDisposable
   {
      /// <summary>
      /// Monitor.Enter in the constructor and Exit in Dispose make a using block behave like
      /// lock(protectedObject). Exit must happen on the same thread that entered.
      /// </summary>
      public RunBlockInCriticalSection(object protectedObject)
      {
         this.protectedObject = protectedObject;
         System.Threading.Monitor.Enter(this.protectedObject);
      }

      // implementation of IDisposable
      public void Dispose()
      {
         System.Threading.Monitor.Exit(this.protectedObject);
      }

      // the object to protect
      private object protectedObject;
   }

   public class ValidationFrameworkStatics
   {
      #region Singleton

      private static ValidationFrameworkStatics sInstance = null;

      // Singleton Constructor
      public static ValidationFrameworkStatics Instance
      {
         // Lazily creates the instance on first access.
         get
         {
            // not using a lock here is acceptable, since this object is normally instantiated
            // in single threaded context (= during initialization within Application.Run()).
            if (sInstance == null)
               sInstance = new ValidationFrameworkStatics();

            return (sInstance);
         }
      }

      #endregion

      #region Properties and Members

      // defines the assignment between error class and the error provider
      // that is applied to indicate that a GUIElement has a validation error
      // of that class.
      public static void RegisterErrorProviderForAllErrorClasses(ErrorProvider errorProvider, uint numberOfErrorClasses)
      {
         // singleton required
         Instance.InternalRegisterErrorProviderForAllErrorClasses(errorProvider, numberOfErrorClasses);
      }

      private void InternalRegisterErrorProviderForAllErrorClasses(ErrorProvider errorProvider, uint numberOfErrorClasses)
      {
         using (new RunBlockInCriticalSection(this))
         {
            // Only classes 0 to numberOfErrorClasses - 1 are set; others keep their earlier entry
            // or fall back to the default provider. Zero registers nothing.
            for (uint i = 0; i < numberOfErrorClasses; i++)
            {
               mDictErrorClass2ErrorProvider[i] = errorProvider;
            }
         }
      }

      // Retrieve the ErrorProvider associated with the ErrorClass
      public static ErrorProvider GetStandardErrorProvider(uint validationErrorClass)
      {
         // singleton required
         return (Instance.InternalGetStandardErrorProvider(validationErrorClass));
      }

      private ErrorProvider InternalGetStandardErrorProvider(uint validationErrorClass)
      {
         using (new RunBlockInCriticalSection(this))
         {
            // Unregistered classes all share one default provider that never blinks.
            if (!mDictErrorClass2ErrorProvider.ContainsKey(validationErrorClass))
            {
               // not registered, just return a default error provider from the beginning
               return (mDefaultErrorProvider);
            }
            return (mDictErrorClass2ErrorProvider[validationErrorClass]);
         }
      }

      // Register an ErrorProvider for one Error class
      public static void RegisterErrorProviderForErrorClass(uint validationErrorClass, ErrorProvider errorProvider)
      {
         // singleton required
         Instance.InternalRegisterErrorProviderForErrorClass(validationErrorClass, errorProvider);
      }

      private void InternalRegisterErrorProviderForErrorClass(uint validationErrorClass, ErrorProvider errorProvider)
      {
         using (new RunBlockInCriticalSection(this))
         {
            mDictErrorClass2ErrorProvider[validationErrorClass] = errorProvider;
         }
      }

      // The error icon alignment setting is changed whenever a new Validation object is 
      // attached to a control. This requires that this setting is set for all error classes
      // when creating an error.
      public static ErrorIconAlignment  ErrorIconAlignment
      {
         get
         {
            return (Instance.InternalErrorIconAlignment);
         }
         internal set
         {
            // Stores the alignment only; providers already registered are not changed by this
            // setter.
            Instance.InternalErrorIconAlignment = value;
         }
      }

      // internal
      private ErrorIconAlignment InternalErrorIconAlignment
      {
         get
         {
            using (new RunBlockInCriticalSection(this))
            {
               return (mErrorIconAlignment);
            }
         }
         set
         {
            using (new RunBlockInCriticalSection(this))
            {
               mErrorIconAlignment = value;
            }
         }
      }

      #endregion

      #region Member variables

      IDictionary<uint, ErrorProvider> mDictErrorClass2ErrorProvider = new Dictionary<uint, ErrorProvider>();
      ErrorProvider mDefaultErrorProvider = new ErrorProvider() { BlinkStyle = ErrorBlinkStyle.NeverBlink };

      // important setting for calculation of the validation error icon radius
      ErrorIconAlignment mErrorIconAlignment = ErrorIconAlignment.MiddleLeft;

      #endregion
   }
}
