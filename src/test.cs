/*
 * An editor context-menu action that converts hours to seconds for offline earnings.
 */
using UnityEngine;

public class test : MonoBehaviour
{
	public float time = 1.1f;

	[ContextMenu("test")]
	public void testoffline()
	{
		// For example, 1.1 hours times 3600 gives about 3960 seconds.
		BigNumber offlineMoney = CalculateMoneyHelper.GetOfflineMoney((long)(this.time * 3600f));
	}
}
