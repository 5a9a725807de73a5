/*
 * Hosts the game loop. It creates a World from a level file, builds a Camera around the shared
 * SpriteBatch and font once content is loaded, then each frame updates the world and the camera.
 * It draws the world through the camera inside a single sprite batch. Dropping a file onto the
 * window re-initializes the world from that file.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace GBArchitecture
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        SpriteFont courierNew;

        World world;
        Camera camera;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);

            // Requested 1024x768 back buffer; the Camera later reads its screen size from the
            // device viewport rather than from these values.
            graphics.PreferredBackBufferWidth = 1024;
            graphics.PreferredBackBufferHeight = 768;
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            world = new World();
            // The World is created here because base.Initialize goes on to call LoadContent, which
            // calls world.LoadContent.
            world.Initialize("largeLevel.txt");

            this.IsMouseVisible = true;

            // Allow level files to be dragged and dropped onto the game window
            this.Window.FileDrop += Window_FileDrop;
            base.Initialize();
        }

        private void Window_FileDrop(object sender, FileDropEventArgs e)
        {
            // Only the first dropped file is used, and the existing World object is re-initialized
            // in place, so the game's reference to it stays valid.
            world.Initialize(e.Files[0]);
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            courierNew = Content.Load<SpriteFont>("Courier New");

            // Built here rather than in Initialize because the camera needs the SpriteBatch and
            // font created just above.
            camera = new Camera(spriteBatch, graphics, courierNew);

            world.LoadContent(Content);
        }

        protected override void UnloadContent()
        {

        }

        protected override void Update(GameTime gameTime)
        {

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                this.Exit();

            KeyboardState state = Keyboard.GetState();
            // Checked every frame, so holding O or P calls ApplyChanges on every frame it is held.
            if (state.IsKeyDown(Keys.O))
            {
                graphics.IsFullScreen = true;
                graphics.ApplyChanges();
            }

            if (Keyboard.GetState().IsKeyDown(Keys.P))
            {
                graphics.IsFullScreen = false;
                graphics.ApplyChanges();
            }

            world.Update(gameTime.ElapsedGameTime.TotalSeconds);
            camera.Update(gameTime.ElapsedGameTime.TotalSeconds);

            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);

            spriteBatch.Begin();
            // world.Draw draws through camera.batch, which is this same spriteBatch, so its
            // drawing must stay between Begin and End.
            world.Draw(camera);
            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
