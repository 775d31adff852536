// Stand-in for Caliburn.Micro 3's IoC: the service locator that the program's start sets.
using System;

namespace Caliburn.Micro
{
    public static class IoC
    {
        /// <summary>
        /// Gives an instance of the type (and key) asked for; set by the start.
        /// </summary>
        public static Func<Type, string, object> GetInstance { get; set; }

        public static T Get<T>(string key = null)
        {
            return (T)GetInstance(typeof(T), key);
        }
    }
}
