/*
 * Declares creation of Transforms by name or by bullet id at a pose, plus cleanup.
 */
using UnityEngine;

namespace MMO.Client.Unity.World
{
	public interface IPoolObjectsFactory
	{
		Transform InstanceObject(string strName, Vector3 vPos, Quaternion qRol);
		Transform InstanceBullet(int iBulletId, Vector3 vPos, Quaternion qRol);
		void Cleanup();
	}
}
