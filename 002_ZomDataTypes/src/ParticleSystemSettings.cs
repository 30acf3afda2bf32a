/*
 * Holds the tunable ranges for one particle effect: counts, emission directions and speeds,
 * acceleration, rotation, lifetime, size, gravity, blending and textures. Fields marked Optional
 * may be left out of the data and then keep the initializer shown. Unmarked fields must appear in
 * the data.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace ZomDataTypes
{
    public class ParticleSystemSettings
    {
        // Number of particles
        public int MinNumParticles;
        public int MaxNumParticles;

        // Direction of emission and initial speed
        [ContentSerializerAttribute(Optional=true)]
        public float MinDirectionAngle = 0;
        /// <summary>
        /// The defaults of 0 and 360 cover a full circle of emission directions.
        /// </summary>
        [ContentSerializerAttribute(Optional=true)]
        public float MaxDirectionAngle = 360;
        [ContentSerializerAttribute(Optional=true)]
        public bool EqualDirectionAngle = false;
        public float MinInitialSpeed;
        public float MaxInitialSpeed;
        [ContentSerializerAttribute(Optional = true)]
        public float EndVelocity = 1;

        // Acceleration
        public AccelerationMode AccelerationMode;
        /// <summary>
        /// The scale range and the vector range below are both zero by default, so acceleration has
        /// no effect unless the data sets them.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]
        public float MinAccelerationScale = 0.0f;
        [ContentSerializerAttribute(Optional = true)]
        public float MaxAccelerationScale = 0.0f;
        [ContentSerializerAttribute(Optional = true)]
        public float EmitterVelocitySensitivity = 0.0f;
        [ContentSerializerAttribute(Optional = true)]
        public Vector2 MinAccelerationVector = Vector2.Zero;
        [ContentSerializerAttribute(Optional = true)]
        public Vector2 MaxAccelerationVector = Vector2.Zero;

        // Rotational acceleration
        [ContentSerializerAttribute(Optional = true)]
        public float MinRotationSpeed = 0.0f;
        [ContentSerializerAttribute(Optional = true)]
        public float MaxRotationSpeed = 0.0f;

        // Lifetime
        public float MinLifetime;
        public float MaxLifetime;

        // Size and scale
        [ContentSerializerAttribute(Optional = true)]
        public float MinSize = 1;
        /// <summary>
        /// Both default to 1, so sizes stay unscaled unless the data gives a range.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]
        public float MaxSize = 1;

        // External forces
        [ContentSerializerAttribute(Optional = true)]
        public Vector2 Gravity = Vector2.Zero;

        // Blend properties
        [ContentSerializerAttribute(Optional = true)]
        public Blend SourceBlend = Blend.One;
        /// <summary>
        /// Source One with destination InverseSourceAlpha makes the default premultiplied alpha
        /// blending.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]
        public Blend DestinationBlend = Blend.InverseSourceAlpha;
        [ContentSerializerAttribute(Optional = true)]
        public bool FadeInFadeOut = true;

        // Textures
        public List<String> TextureFilenames = new List<String>();
    }
}
