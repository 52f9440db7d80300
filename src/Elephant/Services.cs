/*
 * ContentProvider loads assets through a ContentManager rooted at "Content" that shares the game's
 * services, and registers itself as IContentService on construction. Unload releases every asset
 * loaded through it at once.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Elephant.Framework.Services
{
	public interface IContentService
	{
		T Load<T>(string assetName);
		void Unload();
	}

	public interface ISceneService
	{
		EntityFactory Factory { get; }
		EntityCollection Manager { get; }
	}

	/// <summary>
	/// Loads assets from the Content folder; registers itself as the game's IContentService.
	/// </summary>
	public class ContentProvider : GameComponent, IContentService
	{
		ContentManager content;

		public ContentProvider(Game game) : base(game)
		{
			content = new ContentManager(game.Services, "Content");
			game.Services.AddService(typeof(IContentService), this);
		}

		public T Load<T>(string assetName)
		{
			// ContentManager caches by asset name, so a repeated name returns the same instance.
			return content.Load<T>(assetName);
		}

		public void Unload()
		{
			content.Unload();
		}
	}
}
