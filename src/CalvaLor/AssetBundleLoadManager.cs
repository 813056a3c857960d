/*
 * Defines load operations that also act as coroutine enumerators, so a caller can yield one and
 * resume once it is done. The simulation variants wrap objects already in hand and report done at
 * once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CalvaLor {
/// <summary>
/// MoveNext returns true while IsDone is false, and Current is always null, so a coroutine yielding
/// this operation waits frame by frame until IsDone turns true.
/// </summary>
public abstract class AssetBundleLoadOperation : IEnumerator
{
	public object Current
	{
		get
		{
			return null;
		}
	}
    public bool MoveNext()
    {
        return !IsDone();
    }

    public void Reset()
    {
    }
	public abstract bool Update();
	
	public abstract bool IsDone();
}

public class AssetBundleLoadLevelSimulationOperation : AssetBundleLoadOperation
{
	
	public AssetBundleLoadLevelSimulationOperation()
	{}
	public override bool Update()
	{
		return false;
	}
	
	public override bool IsDone()
	{
		return true;
	}
}

public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
{
	public abstract T GetAsset<T>() where T : UnityEngine.Object;

	/// <summary>
	/// Returns null unless a subclass overrides it; of the classes here, only the all-asset
	/// simulation does.
	/// </summary>
	public virtual UnityEngine.Object[] GetAllAsset()
	{
		return null;
	}
}

public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation
{
	UnityEngine.Object m_SimulatedObject;

	public AssetBundleLoadAssetOperationSimulation(UnityEngine.Object simulatedObject)
	{
		m_SimulatedObject = simulatedObject;
	}

	public override T GetAsset<T>()
	{
		return m_SimulatedObject as T;
	}
	
	public override bool Update()
	{
		return false;
	}
	
	public override bool IsDone()
	{
		return true;
	}
}

public class AssetBundleLoadAllAssetSimulation : AssetBundleLoadAssetOperation
{
	UnityEngine.Object[] OjbArray;
	
	public AssetBundleLoadAllAssetSimulation(UnityEngine.Object[] simulatedObjects)
	{
		OjbArray = simulatedObjects;
	}
	
	/// <summary>
	/// Casts the first element with "as", so a wrong type yields null, while an empty array throws.
	/// </summary>
	public override T GetAsset<T>()
	{
		return OjbArray[0] as T;
	}
	
	public override UnityEngine.Object[] GetAllAsset()
	{
		return OjbArray;
	}
	
	public override bool Update()
	{
		return false;
	}
	
	public override bool IsDone()
	{
		return true;
	}
}
}
