/*
 * Draws the pyramid model each frame with default lighting and the camera's matrices. Initialize
 * caches the owner's Mesh and Transform, and Start finds the camera entity. Loading content only
 * names the asset, which makes Mesh load it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Elephant.Framework;
using Elephant.Framework.Components;

namespace SpinningPyramid
{
	[ComponentDependency(typeof(Mesh))]
	public class PyramidRenderer : DrawableContent
	{
		LookAtCamera camera;
		Mesh mesh;
		Transform transform;

		public override void Initialize(bool addDependencies)
		{
			base.Initialize(addDependencies);
			mesh = Owner.Find<Mesh>();
			transform = Owner.Find<Transform>();
		}

		public override void Start()
		{
			camera = Owner.Manager.FindWith<LookAtCamera>().Find<LookAtCamera>();
		}

		public override void LoadGraphicsContent(bool loadAllContent)
		{
			mesh.AssetName = "pyramid";
		}

		public override void Draw(GameTime gameTime)
		{
			foreach (ModelMesh meshObj in mesh.Model.Meshes)
			{
				foreach (BasicEffect effect in meshObj.Effects)
				{
					effect.EnableDefaultLighting();
					effect.View = camera.View;
					effect.Projection = camera.Projection;
					// The bone's absolute transform is applied before the entity's world matrix,
					// so model parts keep their place as the entity turns.
					effect.World = mesh.Transforms[meshObj.ParentBone.Index] * transform.World;
				}

				meshObj.Draw();
			}
		}
	}
}
