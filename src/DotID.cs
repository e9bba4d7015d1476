/*
 * Hands out increasing integer IDs starting at 1, and each read of NextID uses up one value.
 */
using UnityEngine;

namespace ColonialDefense
{
	public static class DotID
	{
		private static int _currentID;
		public static int NextID { get { return _currentID ++; } }
		static DotID()
		{
			_currentID = 1;
		}
	}
}
