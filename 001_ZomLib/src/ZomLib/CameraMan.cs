/*
 * Holds a camera that snaps to a target position each update and builds view and projection
 * matrices for drawing in meters or in pixels. Update also recomputes four rectangles around the
 * camera: one for the screen and one for a larger 2048-pixel square, each in pixels and in meters.
 * The meter versions are padded by a buffer on every side. The projection is centred on the origin
 * and the view subtracts the camera position, so the camera position appears at the middle of the
 * screen.
 */
using Microsoft.Xna.Framework;

namespace ZomLib
{
    public class CameraMan
    {
        /// <summary>
        /// Screen size in pixels, used by both projections and by the screen bounds.
        /// </summary>
        public Vector2 ScreenDimensions = new Vector2(1280, 720);
        /// <summary>
        /// Size in pixels of the larger square used for the extended bounds.
        /// </summary>
        public Vector2 ExtendedScreenDimensions = new Vector2(2048, 2048);
        public Rectangle BoundsInPixels;
        public Rectangle BoundsInMeters;
        public Rectangle ExtendedBoundsInPixels;
        public Rectangle ExtendedBoundsInMeters;
        public Vector2 Position { get; set; }
        public float Height { get; set; }
        public Vector2 TargetPosition { get; set; }

        private enum CameraType
        {
            ORIGINAL = 0,
        }

        /// <summary>
        /// CameraType has only one value, so Update always takes its default branch.
        /// </summary>
        private static CameraType cameraType = CameraType.ORIGINAL;
        public static readonly Vector2 DEFAULT_CAMERA_SCALE = Vector2.One;

        public CameraMan()
        {
            Reset();
        }

        public Matrix GetViewMatrix()
        {
            // Translating by the negative position moves the world so that the camera position
            // lands at the origin. The centred projection then puts that point at the screen
            // middle.
            Vector3 translation = new Vector3(-Position, 0.0f);
            return Matrix.CreateTranslation(translation);
        }

        public Matrix GetViewMatrixInScreenSpace()
        {

            // Uses the position of the scene manager's camera, scaled to pixels, to pair with
            // GetProjectionMatrixInScreenSpace.
            return Matrix.CreateTranslation(new Vector3(-Core.Singleton<SceneManager>.Instance.CameraMan.Position * Units.PixelsPerMeter, 0.0f));
        }

        public Matrix GetProjectionMatrix()
        {
            // Bottom is plus half the height and top is minus half the height, so Y grows downward
            // on screen. The volume spans the screen size converted to meters.
            return Matrix.CreateOrthographicOffCenter(-ScreenDimensions.X * Units.MetersPerPixel * 0.5f,
                                                      ScreenDimensions.X * Units.MetersPerPixel * 0.5f,
                                                      ScreenDimensions.Y * Units.MetersPerPixel * 0.5f,
                                                      -ScreenDimensions.Y * Units.MetersPerPixel * 0.5f,
                                                      0.0f, 1.0f);
        }

        public Matrix GetProjectionMatrixInScreenSpace()
        {
            // Same layout as GetProjectionMatrix, but measured in pixels.
            return Matrix.CreateOrthographicOffCenter(-ScreenDimensions.X * 0.5f,
                                                      ScreenDimensions.X * 0.5f,
                                                      ScreenDimensions.Y * 0.5f,
                                                      -ScreenDimensions.Y * 0.5f,
                                                      0.0f, 1.0f);
        }

        public void Update(GameTime gameTime)
        {
            switch (cameraType)
            {
                default:
                    OriginalCameraUpdate(gameTime);
                    break;
            }
        }

        protected void OriginalCameraUpdate(GameTime gameTime)
        {
            // There is no easing: the camera jumps straight to the target on every update.
            Position = TargetPosition;

            // Calculate bounds in Pixels
            BoundsInPixels.X = (int)(Position.X * Units.PixelsPerMeter - ScreenDimensions.X * 0.5f);
            BoundsInPixels.Y = (int)(Position.Y * Units.PixelsPerMeter - ScreenDimensions.Y * 0.5f);
            BoundsInPixels.Width = (int)ScreenDimensions.X;
            BoundsInPixels.Height = (int)ScreenDimensions.Y;


            // Calculate bounds in Meters
            int cameraBoundsBuffer = 10; // In meters
            // For a 1280-pixel-wide screen, the meter bounds are 1280 × MetersPerPixel wide plus
            // 20 meters of buffer, truncated to whole meters because Rectangle holds ints.
            BoundsInMeters.X = (int)(Position.X - ScreenDimensions.X * Units.MetersPerPixel * 0.5f) - cameraBoundsBuffer;
            BoundsInMeters.Y = (int)(Position.Y - ScreenDimensions.Y * Units.MetersPerPixel * 0.5f) - cameraBoundsBuffer;
            BoundsInMeters.Width = (int)(BoundsInPixels.Width * Units.MetersPerPixel) + cameraBoundsBuffer * 2;
            BoundsInMeters.Height = (int)(BoundsInPixels.Height * Units.MetersPerPixel) + cameraBoundsBuffer * 2;

            // Calculate extended bounds (cross screen size) in Pixels
            ExtendedBoundsInPixels.X = (int)(Position.X * Units.PixelsPerMeter - ExtendedScreenDimensions.X * 0.5f);
            ExtendedBoundsInPixels.Y = (int)(Position.Y * Units.PixelsPerMeter - ExtendedScreenDimensions.Y * 0.5f);
            ExtendedBoundsInPixels.Width = (int)ExtendedScreenDimensions.X;
            ExtendedBoundsInPixels.Height = (int)ExtendedScreenDimensions.Y;
            ExtendedBoundsInMeters.X = (int)(Position.X - ExtendedScreenDimensions.X * Units.MetersPerPixel * 0.5f) - cameraBoundsBuffer;
            ExtendedBoundsInMeters.Y = (int)(Position.Y - ExtendedScreenDimensions.Y * Units.MetersPerPixel * 0.5f) - cameraBoundsBuffer;
            ExtendedBoundsInMeters.Width = (int)(ExtendedBoundsInPixels.Width * Units.MetersPerPixel) + cameraBoundsBuffer * 2;
            ExtendedBoundsInMeters.Height = (int)(ExtendedBoundsInPixels.Height * Units.MetersPerPixel) + cameraBoundsBuffer * 2;
        }

        internal void Reset()
        {
            // TargetPosition is left unchanged, so the next Update moves the camera straight back
            // to the target.
            Position = new Vector2(0, 0);
        }
    }
}
