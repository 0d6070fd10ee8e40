/*
 * Each frame, edit mode included, stores the size of the world-space box around all renderers on
 * this object and its children.
 */
using UnityEngine;

[ExecuteInEditMode]

public class ShowObjectRendererBoundsSize : MonoBehaviour 
{
	public Vector3 ObjectRendererBoundsSize;
	
	public static Bounds GetSummaryBoundsOfAllObjectRenderers(Renderer[] gRenderers)
	{
		bool first = true;
		Bounds resultBounds = new Bounds();
		foreach(Renderer r in gRenderers)
		{
			Bounds localBounds = r.bounds;
			// The first renderer's box replaces the default, so the origin is not pulled into the
			// result; with no renderers the zero-size default comes back.
			if(first == true)
			{
				first = false;
				resultBounds = localBounds;
			} else
			{
				resultBounds.Encapsulate(localBounds);
			}
			
		}
		return resultBounds;
	}
	
	public static Bounds GetSummaryBoundsOfAllObjectRenderers(Transform t)
	{
		Renderer[] rr = t.GetComponentsInChildren<Renderer>();
		return GetSummaryBoundsOfAllObjectRenderers(rr);
	}
	
	void Update () 
	{	
		ObjectRendererBoundsSize = GetSummaryBoundsOfAllObjectRenderers(transform).size;
	}
}
