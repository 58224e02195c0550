/*
 * Base parameter set: a storage-key prefix plus overridable copy, load and save hooks.
 */
using UnityEngine;

[SerializeField]
public class Params
{
	public string m_sPrefix = string.Empty;

    public virtual void Copy(Params p)
    {
    }

    public virtual void Load()
    {
    }

    public virtual void Save()
    {
    }
}
