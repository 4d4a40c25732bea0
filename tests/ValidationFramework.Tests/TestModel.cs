using System.Collections.Generic;
using Vector.ValidationFramework;
using Xunit;

// The validator's error providers and ValidationFrameworkStatics are shared WinForms state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValidationFramework.Tests
{
    /// <summary>
    /// The model a form validates into; Age is addressed with an Int32 handle, Name with a string
    /// handle.
    /// </summary>
    internal class TestModel
    {
        public const int AgeHandle = 1;
        public const string NameHandle = "Name";

        public int Age { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The caller's sink for string-keyed elements: records the error shown per key as "class:text".
    /// </summary>
    internal class RecordingSink : IUniversalErrorProviderSink
    {
        public readonly Dictionary<string, string> Errors = new Dictionary<string, string>();

        public void SetError(string controlKey, uint errorClass, string errorString)
        {
            this.Errors[controlKey] = errorClass + ":" + errorString;
        }

        public void ResetError(string controlKey)
        {
            this.Errors.Remove(controlKey);
        }
    }
}
