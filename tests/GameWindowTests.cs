/*
 * The tests step a real GameWindow one frame at a time and inspect its scene through
 * ISceneService. They check the camera position, the pyramid's drawing, its spin against game
 * time, removing and re-adding the Spinner, unloading on exit, and how Mesh handles an empty or
 * missing asset name.
 */
using System;
using Microsoft.Xna.Framework;
using Elephant.Framework;
using Elephant.Framework.Components;
using Elephant.Framework.Services;
using Xunit;

namespace SpinningPyramid.Tests
{
	/// <summary>
	/// Each test drives a real GameWindow frame by frame and reaches its scene through the game's services.
	/// </summary>
	public class GameWindowTests
	{
		static GameWindow Started(int frames, double secondsPerFrame = 0.02)
		{
			var game = new GameWindow();
			// With the target equal to the cap, each frame advances game time by secondsPerFrame,
			// so Started(1, 1) leaves game time at one second.
			game.MaxElapsedTime = TimeSpan.FromSeconds(secondsPerFrame);
			game.TargetElapsedTime = game.MaxElapsedTime;
			for (int i = 0; i < frames; i++)
			{
				game.RunOneFrame();
			}
			return game;
		}

		static EntityCollection Scene(Game game)
		{
			return game.Services.GetService<ISceneService>().Manager;
		}

		/// <summary>
		/// This is the orientation the tests expect after the given seconds of spin; Turned(1) is
		/// yaw 2, pitch 4 and roll 4/π, about 1.27 radians.
		/// </summary>
		static Quaternion Turned(float seconds)
		{
			return Quaternion.CreateFromYawPitchRoll(2 * seconds, 4 * seconds, 4 * seconds / MathF.PI);
		}

		[Fact]
		public void StartsAndDrawsThePyramid()
		{
			using (var game = Started(2))
			{
				Assert.Equal(new Vector3(0, 2, 15), Scene(game).Find("A Camera").Find<Transform>().Position);
				var mesh = Scene(game).Find("A Pyramid").Find<Mesh>();
				Assert.True(mesh.IsLoaded && mesh.Visible);
				var viewport = game.GraphicsDevice.Viewport;
				var pixels = new Color[viewport.Width * viewport.Height];
				game.GraphicsDevice.GetBackBufferData(pixels);
				Assert.Equal(Color.CornflowerBlue, pixels[0]);
				// For an even height, Length/2 starts the middle row and Width/2 moves to its
				// centre; in a 4x2 viewport that is 4 + 2 = 6, row 1 column 2.
				Assert.NotEqual(Color.CornflowerBlue, pixels[pixels.Length / 2 + viewport.Width / 2]);
			}
		}

		[Fact]
		public void SpinnerTurnsThePyramidByGameTime()
		{
			using (var game = Started(1, 1))
			{
				var transform = Scene(game).Find("A Pyramid").Find<Transform>();
				// After one frame of one second, the expected orientation is Turned(1); after a
				// second frame it is Turned(2).
				Assert.Equal(Turned(1), transform.Orientation);
				game.RunOneFrame();
				Assert.Equal(Turned(2), transform.Orientation);
			}
		}

		[Fact]
		public void DeleteStopsThePyramidWhereItIs()
		{
			using (var game = Started(3))
			{
				var pyramid = Scene(game).Find("A Pyramid");
				pyramid.Remove<Spinner>();
				var held = pyramid.Find<Transform>().Orientation;
				game.RunOneFrame();
				game.RunOneFrame();
				Assert.Equal(held, pyramid.Find<Transform>().Orientation);
				// A second removal with no Spinner left must be a no-op rather than throw.
				pyramid.Remove<Spinner>();
				Assert.Null(pyramid.Find<Spinner>());
			}
		}

		[Fact]
		public void InsertRestartsTheSpinFromTheStart()
		{
			using (var game = Started(2, 1))
			{
				var pyramid = Scene(game).Find("A Pyramid");
				pyramid.Remove<Spinner>();
				ComponentFactory.Create<Spinner>(pyramid);
				game.RunOneFrame();
				// The fresh Spinner is expected at Turned(1) after its first second, not
				// Turned(3), so it keeps no earlier time.
				Assert.Equal(Turned(1), pyramid.Find<Transform>().Orientation);
			}
		}

		[Fact]
		public void ExitUnloadsTheContent()
		{
			using (var game = Started(1))
			{
				var model = Scene(game).Find("A Pyramid").Find<Mesh>().Model;
				game.Exit();
				game.RunOneFrame();
				// Exiting and running one more frame is expected to have disposed the model's GPU
				// buffers.
				Assert.True(model.Meshes[0].MeshParts[0].VertexBuffer.IsDisposed);
			}
		}

		[Fact]
		public void MeshKeepsItsModelOnAnEmptyNameAndHidesOnAMissingAsset()
		{
			using (var game = Started(1))
			{
				var mesh = Scene(game).Find("A Pyramid").Find<Mesh>();
				var model = mesh.Model;
				mesh.AssetName = "";
				Assert.Same(model, mesh.Model);
				mesh.AssetName = "missing";
				Assert.False(mesh.IsLoaded || mesh.Visible);
				Assert.Null(mesh.Model);
			}
		}

		[Fact]
		public void SceneAddsEachDependencyOnceAndFindsEntities()
		{
			using (var game = Started(1))
			{
				var scene = Scene(game);
				var pyramid = scene.Find("A Pyramid");
				Assert.Same(pyramid, scene.FindWith<Mesh>());
				Assert.Same(scene.Find("A Camera"), scene.FindWith<LookAtCamera>());
				Assert.Null(scene.Find("nothing"));
				// Remove does not re-add dependencies; only Initialize adds them.
				pyramid.Remove<Transform>();
				Assert.Null(pyramid.Find<Transform>());
			}
		}
	}
}
