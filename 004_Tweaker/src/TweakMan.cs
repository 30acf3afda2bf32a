/*
 * Builds and owns the list of all settings by reflecting over every assembly loaded in the current
 * application domain. Each static member marked TweakFloat or TweakBool is wrapped in a
 * TweakableFloat or TweakableBool. Initialize must run before the list is used; it scans first,
 * then sorts by name. Increment and Decrement forward a step only for settings held in this list,
 * and Debug_ListAll prints each setting's current, default and limit values to the console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;

using Core;

namespace Tweaker
{
    public class TweakMan : Singleton<TweakMan>
    {
        public List<Tweakable> Tweakables
        {
            get { return tweakables; }
            private set { tweakables = value; }
        }

        private List<Tweakable> tweakables = new List<Tweakable>();

        private Game game;

        /// <summary>
        /// Only assemblies already loaded when this runs are scanned. Each call appends to the list
        /// without clearing it, so calling it twice lists every setting twice.
        /// </summary>
        public void Initialize(Game game, List<String> additionalAssemblyNames)
        {
            this.game = game;

            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies(); // All assemblies.

            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }

                foreach (Type type in types)
                {
                    if (type != null)
                        AddTweakablesFromType(type);
                }
            }

            // Sorting uses Tweakable.CompareTo, which orders settings by a culture-sensitive
            // comparison of their names.
            Tweakables.Sort();
        }

        private void AddTweakablesFromType(Type type)
        {
            String name = type.Name;

            // Add from fields.
            try
            {
                // Only static members declared on this type are searched, public or not, and their
                // values are fetched with a null target.
                foreach (FieldInfo info in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Float.
                    {
                        object[] attributes = info.GetCustomAttributes(typeof(TweakFloat), false);
                        foreach (Attribute attribute in attributes)
                        {
                            TweakFloat tweak = attribute as TweakFloat;
                            // The boxed field value is unboxed straight to float, so a marked
                            // field must be of type float; the name is the type's
                            // namespace-qualified name, a dot and the field name.
                            Tweakable t = new TweakableFloat(info.ReflectedType + "." + info.Name, info, (float)info.GetValue(null), tweak.Min, tweak.Max);
                            Tweakables.Add(t);
                        }
                    }

                    // Bool.
                    {
                        object[] attributes = info.GetCustomAttributes(typeof(TweakBool), false);
                        foreach (Attribute attribute in attributes)
                        {
                            TweakBool tweak = attribute as TweakBool;
                            Tweakable t = new TweakableBool(info.ReflectedType + "." + info.Name, info, (bool)info.GetValue(null));
                            Tweakables.Add(t);
                        }
                    }
                }
            }
            catch (NotSupportedException e)
            {
                // Only NotSupportedException is caught here. It is printed, the remaining fields
                // of this type are skipped, and the property scan below still runs.
                System.Console.WriteLine(e);
            }

            // Add from properties.
            try
            {
                foreach (PropertyInfo info in type.GetProperties(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Float.
                    {
                        object[] attributes = info.GetCustomAttributes(typeof(TweakFloat), false);
                        foreach (Attribute attribute in attributes)
                        {
                            TweakFloat tweak = attribute as TweakFloat;
                            // Properties take a second null for the index arguments; the getter
                            // runs once here to capture the starting value.
                            Tweakable t = new TweakableFloat(info.ReflectedType + "." + info.Name, info, (float)info.GetValue(null, null), tweak.Min, tweak.Max);
                            Tweakables.Add(t);
                        }
                    }

                    // Bool.
                    {
                        object[] attributes = info.GetCustomAttributes(typeof(TweakBool), false);
                        foreach (Attribute attribute in attributes)
                        {
                            TweakBool tweak = attribute as TweakBool;
                            Tweakable t = new TweakableBool(info.ReflectedType + "." + info.Name, info, (bool)info.GetValue(null, null));
                            Tweakables.Add(t);
                        }
                    }
                }
            }
            catch (NotSupportedException e)
            {
                System.Console.WriteLine(e);
            }
        }

        public void Increment(Tweakable t)
        {
            // Contains compares by reference, because Tweakable does not override Equals, so a
            // setting that is not in this list is silently ignored.
            if (tweakables.Contains(t))
                t.Increment();
        }

        public void Decrement(Tweakable t)
        {
            if (tweakables.Contains(t))
                t.Decrement();
        }

        /// <summary>
        /// Debug output of all <c>Tweakable</c>s.
        /// </summary>
        public void Debug_ListAll()
        {
            int i = 0;
            foreach (Tweakable t in Tweakables)
            {
                // The boxed values print in their usual string form, for example "A.B: 0.5
                // [default: 0.5, min: 0, max: 1]".
                System.Console.WriteLine(t.Name + ": " + t.GetValue() + " [default: " + t.GetDefaultValue() + ", min: " + t.GetMinValue() + ", max: " + t.GetMaxValue() + "]");

                i++;
            }
        }
    }
}
