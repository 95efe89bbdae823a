using MMO.Common;
using MMO.DbProxy;
using UnityEngine;
using MMO.Client.Unity.Utils;
using Transform = UnityEngine.Transform;

namespace MMO.Client.Unity.World
{
	//Содержит методы создания объетов, используемых во всем клиентском коде
	public interface IPoolObjectsFactory
	{
		/// <summary>
		/// Spawns a pooled effect at vPos with rotation qRol; fNotUseTime is passed through to the
		/// pooled object.
		/// </summary>
		ObjectInPool SpawnEffect( Transform prefab, Vector3 vPos, Quaternion qRol, float fNotUseTime );
	}
}
