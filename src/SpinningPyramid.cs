/*
 * Defines three entity components that work on the owner's Transform. Mesh loads a model by asset
 * name and keeps its absolute bone matrices. Spinner rotates the entity on every update.
 * LookAtCamera builds view and projection matrices from the entity's position. Mesh loads when
 * AssetName changes or graphics content loads, and clears its state on unload. Spinner and the
 * camera cache the Transform in Initialize.
 */
#define DEBUG
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Diagnostics;
using Elephant;
using Elephant.Framework;
using Elephant.Framework.Components;
using Elephant.Framework.Services;

namespace SpinningPyramid
{
	/*
	 * Entity Content: Mesh
	 * 
	 * Dependency: Transform
	 */
	
	[ComponentDependency(typeof(Transform))]
	public class Mesh : DrawableContent
	{
		Matrix[] transforms;
		string assetName;
		bool isLoaded = false;
		Model model;

		public override void LoadGraphicsContent(bool loadAllContent)
		{
			// Loading is skipped when no name is set. A ContentLoadException is only logged, which
			// leaves model null, IsLoaded false and Visible unchanged.
			if (assetName != null && assetName.Length > 0)
			{
				try
				{
					model = GameHelper.GetService<IContentService>().Load<Model>(assetName);
				}
				catch (ContentLoadException ex)
				{ 
					Debug.WriteLine(ex);
				}
				finally
				{
					if (model != null)
					{
						isLoaded = true;
						Visible = true;
						// Holds one matrix per bone, copied once so drawing can index it by
						// ParentBone.Index.
						transforms = new Matrix[model.Bones.Count];
						model.CopyAbsoluteBoneTransformsTo(transforms);
					}
				}
			}
		}

		public override void UnloadGraphicsContent(bool unloadAllContent)
		{
			transforms = null;
			model = null;
			Visible = false;
			isLoaded = false;
		}

		public string AssetName
		{
			get { return assetName; }
			set
			{
				if (this.assetName != value)
				{
					// Unchanged or empty names are ignored. A new name unloads the current model
					// and loads the new one at once.
					if (value.Length > 0)
					{
						this.assetName = value;
						UnloadGraphicsContent(true);
						LoadGraphicsContent(true);
					}
				}
			}
		}

		public bool IsLoaded { get { return isLoaded; } }
		public Model Model { get { return model; } }
		public Matrix[] Transforms { get { return transforms; } }
	}

	/*
	 * Basic rotation component.
	 */

	[ComponentDependency(typeof(Transform))]
	public class Spinner : EntityComponent
	{
		Transform transform;
		float timeElapsed;

		public override void Initialize(bool addDependencies)
		{
			base.Initialize(addDependencies);

			// find the transform component in the chain.
			transform = Owner.Find<Transform>();
		}

		public override void Update(GameTime gameTime)
		{
			// The angle grows by 2 radians per second. After 0.5 s timeElapsed is 1, giving yaw 1,
			// pitch 2 and roll 2/π ≈ 0.64 radians.
			timeElapsed += 2.0f * (float)gameTime.ElapsedGameTime.TotalSeconds;
			transform.Orientation = Quaternion.CreateFromYawPitchRoll(timeElapsed, timeElapsed * 2f, timeElapsed * 2.0f / (float)Math.PI);
		}
	}
	
	/*
	 * Entity Component: Look-At Camera
	 * 
	 * This component allows the eye to move along in arbitrary space
	 * while constantly looking towards the observed point.
	 * 
	 * Techniques: Projection Matrix, View Matrix, GraphicsDevice
	 */
	
	[ComponentDependency(typeof(Transform))]
	public class LookAtCamera : EntityComponent
	{
		CullMode culling = CullMode.CullCounterClockwiseFace;
		float near = 0.1f;
		float far = 1000f;
		float fieldOfView = MathHelper.PiOver4;
		Transform transform;
		float aspectRatio;
		
		public override void Initialize(bool addDependencies)
		{
			base.Initialize(addDependencies);
			var device = GameHelper.GetService<IGraphicsDeviceService>().GraphicsDevice;
			// Fixed at Initialize from the viewport; an 800×480 viewport gives about 1.667.
			aspectRatio = (float)device.Viewport.Width / device.Viewport.Height;
			transform = Owner.Find<Transform>();
		}
		
		public CullMode Culling { get { return this.culling; } set { this.culling = value; } }
		public float Near { get { return this.near; } set { this.near = value; } }
		public float Far { get { return this.far; } set { this.far = value; } }
		public float FieldOfView { get { return this.fieldOfView; } set { this.fieldOfView = value; } }
		
		public virtual Matrix Projection {
			get {
				// Rebuilt on every read, so changes to the field of view or clip planes show on
				// the next draw.
				return Matrix.CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, near, far);
			}
		}
		
		public float AspectRatio { get { return aspectRatio; } }
		
		public virtual Matrix View {
			get {
				// Always aims at the world origin with Y up, whatever the Transform's orientation.
				return Matrix.CreateLookAt(transform.Position, Vector3.Zero, Vector3.Up);
			}
		}
	}
}
