/*
 * Indexes the PostProcessEffect components on its GameObject by name. Awake registers existing
 * ones under their type names, AddEffect adds new ones under a caller-given name, and GetEffect
 * casts the stored effect to the requested type.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Refugees.Game.Rendering
{
	public class PostProcessEffectsManager : MonoBehaviour {
		Dictionary<string, PostProcessEffect> _effects = new Dictionary<string, PostProcessEffect>();

		void Awake()
		{
			PostProcessEffect[] effects = gameObject.GetComponents<PostProcessEffect>();
			for( int i = 0 ; i < effects.Length ; ++i )
			{
				// Dictionary.Add throws on a duplicate key, so two effects of the same type on one
				// object fail here.
				_effects.Add( effects[i].GetType().Name, effects[i] );
			}
		}

		public T AddEffect<T>(string name) where T : PostProcessEffect
		{
			T effect = gameObject.AddComponent<T>();
			_effects.Add(name, effect);

			return effect;
		}

		public bool ContainsEffect(string name)
		{
			return _effects.ContainsKey(name);
		}

		public T GetEffect<T>(string name)  where T : PostProcessEffect
		{
			// Throws if the name isn't registered or the stored effect isn't a T.
			return ((T)_effects[name]);
		}
	}
}
