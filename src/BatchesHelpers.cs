/*
 * Walks from p across a curved surface in tile-sized steps: |xm| steps along one tangent, then
 * |zm| steps along another. Both tangents are recomputed from the current point's direction at
 * each step so the path bends with the sphere, but the result is not projected back onto it.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class BatchesHelpers : MonoBehaviour
{
	public static Vector3 GetBatchPosition(Vector3 p, float BatchWidth, int xm, int zm)
	{
		Vector3 pos=p;
		float directionX=Mathf.Sign(xm);
		float directionZ=Mathf.Sign(zm);
		int moveAmountX=Mathf.Abs(xm);
		int moveAmountZ=Mathf.Abs(zm);
		for(int i=0;i<moveAmountX;i++)
		{
			Vector3 forwardTerrain=pos.normalized;
			Vector3 rightTerrain=Vector3.Cross ( Vector3.right, forwardTerrain).normalized;
			Vector3 right=Vector3.Cross (rightTerrain, forwardTerrain);
			pos+=directionX*BatchWidth*right;
		}
		for(int i=0;i<moveAmountZ;i++)
		{
			Vector3 forwardTerrain=pos.normalized;
			Vector3 rightTerrain=Vector3.Cross ( Vector3.right, forwardTerrain).normalized;
			pos+=directionZ*BatchWidth*rightTerrain;
		}
		return pos;
	}
}
