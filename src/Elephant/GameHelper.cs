using Microsoft.Xna.Framework;

namespace Elephant
{
	/// <summary>
	/// The running game, so that components reach its services without being handed it.
	/// </summary>
	public static class GameHelper
	{
		public static Game Game { get; set; }

		public static T GetService<T>() where T : class
		{
			return Game.Services.GetService<T>();
		}
	}
}
