/*
 * Shows one child portion at a time and moves to the next every 30 seconds, with one step where
 * nothing is shown before it wraps back to the first.
 */
using UnityEngine;

public class Consumer : MonoBehaviour
{

	GameObject[] portions;
	int currentIndex;
	float interval = 30.0f;

	public float lastChange;

	void Start()
	{
		// With more than four children, child 0 is left out of the cycle; currentIndex starts at
		// the last active portion.
		bool root = transform.childCount > 4;
		portions = new GameObject[root ? transform.childCount-1 : transform.childCount];
		for (int i = 0; i < portions.Length; ++i)
		{
			portions [i] = transform.GetChild (root ? i+1 : i).gameObject;
			if (portions [i].activeInHierarchy) {
				currentIndex = i;
			}
		}
	}

	void Update()
	{
		if (Time.time - lastChange > interval ) {
			Consume ();
			lastChange = Time.time;
		}
	}
	/// <summary>
	/// With 3 portions, index 2 is hidden and the index becomes 3, so nothing shows; the next call
	/// skips hiding, then 4 wraps to 0 and portion 0 is shown.
	/// </summary>
	void Consume()
	{
		if (currentIndex != portions.Length) {
			portions [currentIndex].SetActive (false);
		}
		currentIndex++;
		if (currentIndex > portions.Length) {
			currentIndex = 0;
		} else if (currentIndex == portions.Length) {
			return;
		}
		portions [currentIndex].SetActive (true);
	}
}
