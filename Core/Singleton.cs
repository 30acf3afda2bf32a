/*
 * One shared instance of a class, created on first use. T needs no public parameterless
 * constructor: the instance is made by reflection, so classes with a protected or private
 * constructor can still be singletons.
 */
using System;

namespace Core
{
    public class Singleton<T> where T : class
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)Activator.CreateInstance(typeof(T), true);
                }
                return instance;
            }
        }
    }
}
