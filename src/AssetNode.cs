/*
 * Node for an asset whose icon UVs follow the asset's consulted state, with the icon chosen by its
 * artist's type.
 */
using UnityEngine;

using UniRx;
public class AssetNode : Node
{
    public Asset Asset => (Asset)Entity;

    private MeshFilter _meshFilter;

    internal void Start()
    {
        _meshFilter = GetComponent<MeshFilter>();
        this.Asset.IsConsulted.Subscribe(UpdateIcon).AddTo(this);
    }

    private void UpdateIcon(bool isConsulted)
    {
        _meshFilter.mesh.uv = NodeIconUVs.GetUVs(Asset.Artist.Type, isConsulted);
    }
}
