/*
 * Wraps one static field or property as an adjustable setting. The abstract Tweakable holds the
 * sorting name and the reflection handle, and each subclass keeps its own copy of the current
 * value. Increment or Decrement changes that copy, then UpdateValue writes it back to the static
 * member. The getters box their values into object so callers can print every kind of setting the
 * same way. The copy is read once, at construction, so changes made to the member elsewhere are
 * not seen and are overwritten on the next step.
 */
using System;
using System.Reflection;

namespace Tweaker
{
    /// <summary>
    /// Base Tweakable class.
    /// </summary>
    abstract public class Tweakable : IComparable
    {
        /// <summary>
        /// Set once in the constructor and used as the only key for sorting and printing; TweakMan
        /// builds it from the type's full name, a dot and the member name.
        /// </summary>
        private String name;

        /// <summary>
        /// The name of the Tweakable.
        /// </summary>
        public String Name 
        { 
            get { return name; }
            private set { name = value; }
        }

        /// <summary>
        /// The <c>MemberInfo</c> object that corresponds to the Tweakable, ie. if it's a Boolean variable tweaker
        /// would store the <c>MemberInfo</c> object that can be used for reflection to change this variable.
        /// </summary>
        protected MemberInfo memberInfo;

        /// <summary>
        /// Base constructor.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="memberInfo"></param>
        public Tweakable(String name, MemberInfo memberInfo)
        {
            Name = name;
            // Must refer to a static field or property, since UpdateValue writes through it with a
            // null target.
            this.memberInfo = memberInfo;
        }

        /// <summary>
        /// Used in subclasses to increase the tweakable's value.
        /// </summary>
        public abstract void Increment();
        /// <summary>
        /// Used in subclasses to decrease the tweakable's value.
        /// </summary>
        public abstract void Decrement();

        /// <summary>
        /// Gets the tweakable's current value.
        /// </summary>
        /// <returns></returns>
        public abstract object GetValue();
        /// <summary>
        /// Gets the tweakable's default value.
        /// </summary>
        /// <returns></returns>
        public abstract object GetDefaultValue();
        /// <summary>
        /// Gets the tweakable's minimum value.
        /// </summary>
        /// <returns></returns>
        public abstract object GetMinValue();
        /// <summary>
        /// Gets the tweakable's maximum value.
        /// </summary>
        /// <returns></returns>
        public abstract object GetMaxValue();

        /// <summary>
        /// Used to compare and sort tweakables.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Sort by Name.
            return Name.CompareTo(((Tweakable)obj).Name);
        }
    }

    /// <summary>
    /// A sub-class of <c>Tweakable</c> specifically used for float values.
    /// </summary>
    class TweakableFloat : Tweakable
    {
        /// <summary>
        /// The current value of the variable.
        /// </summary>
        protected float value;
        public float Value
        {
            get { return value; }
            protected set { this.value = value; }
        }

        /// <summary>
        /// The default value set when this variable was defined in code.
        /// </summary>
        protected float defaultValue;
        public float DefaultValue
        {
            get { return defaultValue; }
            protected set { defaultValue = value; }
        }

        /// <summary>
        /// The minimum value for this variable that <c>Tweaker</c> will allow.
        /// </summary>
        protected float minValue;
        public float MinValue
        {
            get { return minValue; }
            protected set { minValue = value; }
        }

        /// <summary>
        /// The maximum value for this variable that <c>Tweaker</c> will allow.
        /// </summary>
        protected float maxValue;
        public float MaxValue
        {
            get { return maxValue; }
            protected set { maxValue = value; }
        }

        /// <summary>
        /// The step size is a thousandth of the allowed range: for min 0 and max 10, each step adds
        /// or removes 0.01, so a full sweep takes 1000 steps.
        /// </summary>
        private float incrementAmount;

        /// <summary>
        /// Base constructor for <c>TweakableFloat</c>.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="memberInfo"></param>
        /// <param name="value"></param>
        /// <param name="minValue"></param>
        /// <param name="maxValue"></param>
        public TweakableFloat(String name, MemberInfo memberInfo, float value, float minValue, float maxValue)
            : base(name, memberInfo)
        {
            Value = value;
            // The starting value is kept as the default, which is later reported alongside the
            // current value.
            DefaultValue = value;
            MinValue = minValue;
            MaxValue = maxValue;

            // If min equals max the step is zero, so Increment and Decrement leave the value
            // unchanged.
            incrementAmount = (maxValue - minValue) / 1000;
        }

        public override object GetValue()
        {
            // Returns the cached copy, not a fresh read of the static member.
            return value;
        }

        public override object GetDefaultValue()
        {
            return defaultValue;
        }

        public override object GetMinValue()
        {
            return minValue;
        }

        public override object GetMaxValue()
        {
            return maxValue;
        }

        public override void Increment()
        {
            // Clamping after the step keeps the value inside the limits: with range 0 to 10 and
            // value 9.995, one step gives 10.005, which is clamped to 10. A value that starts
            // outside the limits snaps to the nearer bound on the first step.
            value += incrementAmount;
            value = Microsoft.Xna.Framework.MathHelper.Clamp(value, minValue, maxValue);

            // Writes the new value to the static member at once, so the game sees the change on
            // its next read.
            UpdateValue();
        }

        public override void Decrement()
        {
            // Mirror of Increment: from 0.005 in range 0 to 10, one step gives -0.005, which is
            // clamped to 0.
            value -= incrementAmount;
            value = Microsoft.Xna.Framework.MathHelper.Clamp(value, minValue, maxValue);

            UpdateValue();
        }

        /// <summary>
        /// Updates the variable using it's <c>MemberInfo</c> object.
        /// </summary>
        protected void UpdateValue()
        {
            // Member kinds other than field or property are ignored, which leaves only the local
            // copy changed.
            switch (this.memberInfo.MemberType)
            {
                case MemberTypes.Field:
                    {
                        FieldInfo field = this.memberInfo as FieldInfo;
                        // The null target addresses a static field, and the boxed float must match
                        // the field's type.
                        field.SetValue(null, value);
                    } break;
                case MemberTypes.Property:
                    {
                        PropertyInfo prop = this.memberInfo as PropertyInfo;
                        // Null index arguments are passed because the property is not indexed, and
                        // the property needs a setter.
                        prop.SetValue(null, value, null);
                    } break;
            }
        }
    }

    /// <summary>
    /// A sub-class of <c>Tweakable</c> specifically used for boolean values.
    /// </summary>
    class TweakableBool : Tweakable
    {
        /// <summary>
        /// The current value of the variable.
        /// </summary>
        protected bool value;
        public bool Value
        {
            get { return value; }
            protected set { this.value = value; }
        }

        /// <summary>
        /// The default value set when this variable was defined in code.
        /// </summary>
        protected bool defaultValue;
        public bool DefaultValue
        {
            get { return defaultValue; }
            protected set { defaultValue = value; }
        }

        /// <summary>
        /// Base constructor for <c>TweakableBool</c>.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="memberInfo"></param>
        /// <param name="value"></param>
        public TweakableBool(String name, MemberInfo memberInfo, bool value)
            : base(name, memberInfo)
        {
            Value = value;
            DefaultValue = value;
        }

        public override object GetValue()
        {
            return value;
        }

        public override object GetDefaultValue()
        {
            return defaultValue;
        }

        /// <summary>
        /// A switch has fixed limits of false and true, reported so that listings look like those
        /// of float settings.
        /// </summary>
        public override object GetMinValue()
        {
            return false;
        }

        public override object GetMaxValue()
        {
            return true;
        }

        /// <summary>
        /// Stepping up is idempotent: repeating it keeps the value true and rewrites the member
        /// each time.
        /// </summary>
        public override void Increment()
        {
            // Set bool to true.
            value = true;
            UpdateValue();
        }

        public override void Decrement()
        {
            // Set bool to false.
            value = false;
            UpdateValue();
        }

         /// <summary>
        /// Updates the variable using it's <c>MemberInfo</c> object.
        /// </summary>
        protected void UpdateValue()
        {
            // Same write-back as the float version, but it boxes a bool; member kinds other than
            // field or property are ignored.
            switch (this.memberInfo.MemberType)
            {
                case MemberTypes.Field:
                    {
                        FieldInfo field = this.memberInfo as FieldInfo;
                        field.SetValue(null, value);
                    } break;
                case MemberTypes.Property:
                    {
                        PropertyInfo prop = this.memberInfo as PropertyInfo;
                        prop.SetValue(null, value, null);
                    } break;
            }
        }
    }
}
