// Stand-in for the iOS native plugin's common types (SA.Common.Models.Result and Error, SA.Common.Pattern.Singleton;
// not rebuilt): the result of an asynchronous call, and the lazily created single instance of a service.
using System;

namespace SA.Common.Models
{
    public class Error
    {
        public Error(int code, string message) { Code = code; Message = message; }
        public int Code { get; private set; }
        public string Message { get; private set; }
        public override string ToString() { return Code + ": " + Message; }
    }

    public class Result
    {
        public Result() { }
        public Result(Error error) { Error = error; }

        public Error Error { get; private set; }
        public bool IsSucceeded { get { return Error == null; } }
        public bool IsFailed { get { return Error != null; } }
    }
}

namespace SA.Common.Pattern
{
    // The service's one instance, created on first use (a plain object here: these services draw nothing).
    public abstract class Singleton<T> where T : class, new()
    {
        static T instance;
        public static T Instance
        {
            get { if (instance == null) instance = new T(); return instance; }
        }
    }
}
