/*
 * Random check: a number is drawn with Unity's Random.Range(min, max), and the condition is true
 * when chance is greater than it. When once is set, only the first draw is kept. The drawn number
 * and the invoked flag are saved, so a kept roll survives a save and load.
 */
using Refugees.Conditions;
using Refugees.EditorAttributes;
using UnityEngine;
using FastSerialization;

namespace Refugees.Game.Conditions
{
	public class RandomChanceCondition : Condition
	{
		[EditInEditor]
		public int min { get; set; }

		[EditInEditor]
		public int max { get; set; }

		[EditInEditor]
		public int chance { get; set; }

		private int rand;

		[EditInEditor]
		public bool once { get; set; }

		private bool invoked;


		public override bool IsTrue()
		{
			if (invoked == false || once == false)
			{
				// The integer Random.Range excludes max. With min 0, max 100 and chance 30, draws
				// 0 to 29 pass, so the condition is true 30 times in 100.
				rand = Random.Range(min, max);
				invoked = true;
			}

			return chance > rand;
		}

		public override void OnSerialize(SMAP map)
		{
			base.OnSerialize(map);

			map.Ints[nameof(min)] = min;
			map.Ints[nameof(max)] = max;
			map.Ints[nameof(chance)] = chance;
			map.Ints[nameof(rand)] = rand;
			map.Bools[nameof(once)] = once;
			map.Bools[nameof(invoked)] = invoked;
		}

		public override void OnDeserialize(SMAP map)
		{
			base.OnDeserialize(map);
	
			min = map.Ints[nameof(min)];
			max = map.Ints[nameof(max)];
			chance = map.Ints[nameof(chance)];
			rand = map.Ints[nameof(rand)];
			once = map.Bools[nameof(once)];
			invoked = map.Bools[nameof(invoked)];
		}
	}
}
