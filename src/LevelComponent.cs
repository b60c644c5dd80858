/*
 * Base class with empty virtual hooks for each level phase, from init and ticking through dying,
 * revive, pass, over and clean.
 */
using UnityEngine;
using Ixberex;

namespace SydaTia.Game
{
	public class LevelComponent
	{
		protected ResLoader m_Loader;

		public virtual void OnLevelInit() { }

		public virtual void OnLevelStart() { }

		public virtual void OnLevelPlaying() { }

		public virtual void OnLevelTick(float deltaTime) { }

		public virtual void OnLevelDying() { }

		public virtual void OnLevelRevive() { }

		public virtual void OnLevelPass() { }

		public virtual void OnLevelOver() { }

		public virtual void OnLevelClean() { }
	}
}
