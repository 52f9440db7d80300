using Microsoft.Xna.Framework;

namespace Elephant.Framework.Components
{
	public class Transform : EntityComponent
	{
		public Vector3 Position { get; set; }
		public Quaternion Orientation { get; set; } = Quaternion.Identity;

		/// <summary>
		/// The orientation, then the translation to Position.
		/// </summary>
		public Matrix World { get { return Matrix.CreateFromQuaternion(Orientation) * Matrix.CreateTranslation(Position); } }
	}
}
