/*
 * Entities are named lists of components, kept in an EntityCollection that the scene drives every
 * frame. EntityFactory adds the new entity to the collection first and then attaches each
 * component through ComponentFactory.Add. Add sets the owner, appends the component and calls
 * Initialize(true), which attaches any missing [ComponentDependency] types the same way, so
 * dependencies chain. SceneComponent registers itself as the game's ISceneService and flattens all
 * components on each pass. For each component it calls Start once, then Update every frame, and it
 * loads, unloads and draws the DrawableContent ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Elephant.Framework.Services;

namespace Elephant.Framework
{
	/// <summary>
	/// A named holder of components, kept in the scene's EntityCollection.
	/// </summary>
	public class Entity
	{
		/// <summary>
		/// List order is update and draw order; a dependency lands after the component that needs
		/// it, because Add appends before Initialize runs.
		/// </summary>
		internal List<EntityComponent> Components = new List<EntityComponent>();

		public string Name { get; internal set; }
		public EntityCollection Manager { get; internal set; }

		public T Find<T>() where T : EntityComponent
		{
			// Matches subclasses of T too, and returns the earliest one, or null when none
			// matches.
			return Components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Removes the first T; does nothing where the entity holds none.
		/// </summary>
		public void Remove<T>() where T : EntityComponent
		{
			// When none is held, Find gives null and List.Remove(null) just returns false.
			Components.Remove(Find<T>());
		}
	}

	public class EntityCollection : List<Entity>
	{
		public Entity Find(string name)
		{
			// Uses List<T>.Find, so duplicate names yield the entity added earliest, and an
			// unknown name yields null.
			return Find(entity => entity.Name == name);
		}

		public Entity FindWith<T>() where T : EntityComponent
		{
			// Test each entity with Entity.Find<T>, so a subclass of T also counts as a match.
			return Find(entity => entity.Find<T>() != null);
		}
	}

	public class EntityFactory
	{
		EntityCollection manager;

		public EntityFactory(EntityCollection manager)
		{
			this.manager = manager;
		}

		public T Create<T>(string name, params EntityComponent[] components) where T : Entity, new()
		{
			// Owner and Manager are set before any component is attached, so Initialize can
			// already reach the collection.
			var entity = new T { Name = name, Manager = manager };
			manager.Add(entity);
			foreach (var component in components)
			{
				ComponentFactory.Add(component, entity);
			}
			return entity;
		}
	}

	/// <summary>
	/// Names a component that the marked component needs on its entity.
	/// </summary>
	public class ComponentDependencyAttribute : Attribute
	{
		public ComponentDependencyAttribute(Type type)
		{
			Type = type;
		}

		public Type Type { get; private set; }
	}

	public class EntityComponent
	{
		/// <summary>
		/// Set by SceneComponent.Update just before the one call to Start.
		/// </summary>
		internal bool Started;

		public Entity Owner { get; internal set; }

		/// <summary>
		/// With addDependencies, first adds each component named by [ComponentDependency] that
		/// the owner lacks.
		/// </summary>
		public virtual void Initialize(bool addDependencies)
		{
			if (addDependencies)
			{
				foreach (ComponentDependencyAttribute dependency in GetType().GetCustomAttributes(typeof(ComponentDependencyAttribute), true))
				{
					// IsInstanceOfType lets a subclass satisfy the dependency, and checking first
					// stops a second copy being added.
					if (!Owner.Components.Exists(dependency.Type.IsInstanceOfType))
					{
						// The dependency type needs a public parameterless constructor for
						// Activator; its own Initialize(true) then pulls in its dependencies.
						ComponentFactory.Add((EntityComponent)Activator.CreateInstance(dependency.Type), Owner);
					}
				}
			}
		}

		public virtual void Start() { }
		public virtual void Update(GameTime gameTime) { }
	}

	public class DrawableContent : EntityComponent
	{
		public bool Visible { get; set; } = true;

		public virtual void LoadGraphicsContent(bool loadAllContent) { }
		public virtual void UnloadGraphicsContent(bool unloadAllContent) { }
		public virtual void Draw(GameTime gameTime) { }
	}

	public static class ComponentFactory
	{
		public static T Create<T>(Entity owner) where T : EntityComponent, new()
		{
			return Add(new T(), owner);
		}

		internal static T Add<T>(T component, Entity owner) where T : EntityComponent
		{
			// Must come before Initialize, which reads Owner.Components.
			component.Owner = owner;
			owner.Components.Add(component);
			component.Initialize(true);
			return component;
		}
	}

	/// <summary>
	/// Holds the scene's entities and drives their components with the game; registers itself
	/// as the game's ISceneService.
	/// </summary>
	public class SceneComponent : DrawableGameComponent, ISceneService
	{
		EntityCollection manager = new EntityCollection();
		EntityFactory factory;

		public SceneComponent(Game game) : base(game)
		{
			factory = new EntityFactory(manager);
			// Registering here makes the scene reachable through the game's services as soon as it
			// is constructed.
			game.Services.AddService(typeof(ISceneService), this);
		}

		public EntityFactory Factory { get { return factory; } }
		public EntityCollection Manager { get { return manager; } }

		/// <summary>
		/// The query is re-evaluated on each enumeration, so entities and components added since
		/// the last pass are included.
		/// </summary>
		IEnumerable<EntityComponent> Components { get { return manager.SelectMany(entity => entity.Components); } }

		protected override void LoadContent()
		{
			foreach (var content in Components.OfType<DrawableContent>())
			{
				content.LoadGraphicsContent(true);
			}
		}

		protected override void UnloadContent()
		{
			foreach (var content in Components.OfType<DrawableContent>())
			{
				content.UnloadGraphicsContent(true);
			}
		}

		/// <summary>
		/// Starts each component once, before its first update.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			foreach (var component in Components)
			{
				// A component added mid-game starts on the next Update, in the same pass as its
				// first update.
				if (!component.Started)
				{
					component.Started = true;
					component.Start();
				}
				component.Update(gameTime);
			}
		}

		public override void Draw(GameTime gameTime)
		{
			foreach (var content in Components.OfType<DrawableContent>())
			{
				if (content.Visible)
				{
					content.Draw(gameTime);
				}
			}
		}
	}
}
