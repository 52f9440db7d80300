/*
 * Sets up the sample's window, adds the scene and content components, builds a camera entity and a
 * pyramid entity, and toggles the pyramid's spinning from the keyboard. The constructor adds the
 * components and caches the two services. Initialize uses the scene factory to create the entities
 * before base.Initialize runs. Update compares this frame's keyboard with the last one, so it can
 * act on key releases.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Elephant;
using Elephant.Framework;
using Elephant.Framework.Services;
using Elephant.Framework.Components;

namespace SpinningPyramid {
	public class GameWindow : Game {
		
		GraphicsDeviceManager graphics;
		
		IContentService content;
		ISceneService scene;

		/// <summary>
		/// Keyboard state from the previous frame, used to detect when a key is released.
		/// </summary>
		KeyboardState ksLast = Keyboard.GetState();

		public GameWindow() {
			GameHelper.Game = this;
			graphics = new GraphicsDeviceManager(this);
			IsMouseVisible = true;

			Window.Title = "Elephant Samples: A Pyramid";

			// Note for readers:
			// The sample architecture is for demonstration.

			Components.Add(new SceneComponent(this));
			Components.Add(new ContentProvider(this));

			// Looked up right after the components are added; the as casts yield null if no
			// matching service is registered.
			scene = Services.GetService(typeof(ISceneService)) as ISceneService;
			content = Services.GetService(typeof(IContentService)) as IContentService;
		}
		
		protected override void Initialize() {
			var camera = scene.Factory.Create<Entity>("A Camera", new LookAtCamera());
			scene.Factory.Create<Entity>("A Pyramid", new Spinner(), new PyramidRenderer());

			camera.Find<Transform>().Position = new Vector3(0.0f, 2.0f, 15.0f);
			base.Initialize();
		}
		
		protected override void UnloadContent() {
			content.Unload();
		}
		
		protected override void Update(GameTime gameTime) {

			// This is true only on the frame Delete goes from down to up, so holding the key
			// removes the spinner once, on release.
			if (Keyboard.GetState().IsKeyUp(Keys.Delete) && ksLast.IsKeyDown(Keys.Delete))
			{
				var pyramid = scene.Manager.Find("A Pyramid");
				pyramid.Remove<Spinner>();
			}

			if (Keyboard.GetState().IsKeyUp(Keys.Insert) && ksLast.IsKeyDown(Keys.Insert))
			{
				var pyramid = scene.Manager.Find("A Pyramid");
				ComponentFactory.Create<Spinner>(pyramid);
			}

			ksLast = Keyboard.GetState();

			base.Update(gameTime);
		}
		
		protected override void Draw(GameTime gameTime) {
			
			graphics.GraphicsDevice.Clear(Color.CornflowerBlue);
			
			base.Draw(gameTime);
		}
	}
}
