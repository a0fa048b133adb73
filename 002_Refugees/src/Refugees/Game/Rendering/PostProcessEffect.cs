/*
 * Empty base type that marks components as post-process effects for PostProcessEffectsManager.
 */
using UnityEngine;

namespace Refugees.Game.Rendering
{
	public abstract class PostProcessEffect : MonoBehaviour {
		
	}
}
