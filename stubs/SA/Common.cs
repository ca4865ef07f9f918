// Stand-in for the iOS native plugin's common types (SA.Common.Models.Result, SA.Common.Pattern.Singleton;
// not rebuilt): the result of an asynchronous call, and the lazily created single instance of a service.
using System;

namespace SA.Common.Models
{
    public class Result
    {
        public Result(bool succeeded = true) { IsSucceeded = succeeded; }

        public bool IsSucceeded { get; private set; }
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
