/*
 * Maps world-space points and rectangles to screen space by scaling them by a zoom factor and then
 * subtracting a screen-space origin. The keyboard pans and zooms this view each frame. The
 * constructor captures the sprite batch, font and viewport size, and other code reads them back
 * through the getters to draw. Update must run once per frame with the elapsed seconds so that
 * panning and zooming speeds do not depend on frame rate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace GBArchitecture
{
    class Camera
    {
        /// <summary>
        /// Offset in already-zoomed screen units: Transform subtracts it after scaling, so the
        /// on-screen panning speed does not change with zoom.
        /// </summary>
        private Vector2 origin;

        float zoom;

        Vector2 screenSize_;

        SpriteBatch batch_;
        SpriteFont font_;
        public Vector2 screenSize { get { return screenSize_; } }
        public SpriteBatch batch { get { return batch_; } }

        public float Zoom { get { return zoom; } }

        public SpriteFont font { get { return font_; } }

        public Vector2 position { get { return origin; } }

        public Camera(SpriteBatch spritebatch, GraphicsDeviceManager graphics, SpriteFont font)
        {
            origin = new Vector2(-261.6672f, -6.666412f);

            zoom = 2.15f;

            this.batch_ = spritebatch;

            this.font_ = font;

            screenSize_ = new Vector2(graphics.GraphicsDevice.Viewport.Width, graphics.GraphicsDevice.Viewport.Height);
        }


        /// <summary>
        /// Pan speed is 100 screen units and zoom speed is 1 per second of dT; at dT = 0.016, a
        /// held D adds 1.6 to origin.X. Only zooming out is clamped, at 0.1, which keeps zoom
        /// positive for ReverseTransform's division.
        /// </summary>
        public void Update(double dT)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.W))
            {
                origin.Y -= 100 * (float)dT;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.S))
            {
                origin.Y += 100 * (float)dT;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.A))
            {
                origin.X -= 100 * (float)dT;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.D))
            {
                origin.X += 100 * (float)dT;
            }

            if (Keyboard.GetState().IsKeyDown(Keys.E))
            {
                zoom += 1  *(float)dT;
            }
            if (Keyboard.GetState().IsKeyDown(Keys.Q))
            {
                zoom -= 1  *(float)dT;
                if (zoom < 0.1f)
                    zoom = 0.1f;
            }
        }

        public void Transform(ref Vector2 position)
        {
            position.X = position.X * zoom;
            position.Y = position.Y * zoom;

            position = position - origin;
        }

        /// <summary>
        /// Exact inverse of the Vector2 Transform: it adds the origin back before dividing by zoom,
        /// reversing the forward order.
        /// </summary>
        public void ReverseTransform(ref Vector2 position)
        {
            position = position + origin;
            position.X = position.X / zoom;
            position.Y = position.Y / zoom;
        }

        /// <summary>
        /// Each product is truncated to int, and the origin loses its fraction; at zoom 2.15, X =
        /// 10 becomes 21 before the offset is subtracted.
        /// </summary>
        public void Transform(ref Rectangle rect)
        {
            rect.X = (int)(rect.X * zoom);
            rect.Y = (int)(rect.Y * zoom);
            rect.X = rect.X - (int)origin.X;
            rect.Y = rect.Y - (int)origin.Y;
            rect.Width = (int)(rect.Width * zoom);
            rect.Height = (int)(rect.Height * zoom);
        }

    }
}
