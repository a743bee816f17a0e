/*
 * A creatable asset holding a blessing's name, description, icon and a cost that defaults to 3;
 * applying it only writes a log line.
 */
using UnityEngine;

namespace Blesses
{
	[CreateAssetMenu(fileName = "NewBlessing", menuName = "Blessing/Create Blessing")]
	public class Blessing : ScriptableObject
	{
		public string blessingName;

		public string description;

		public Sprite icon;

		public void ApplyEffect()
		{
			Debug.Log($"Blessing {blessingName} applied!");
		}

		public int cost = 3;
	}
}
