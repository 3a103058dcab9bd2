/*
 * Scene node with TextMeshPro labels that fades its text by depth and fits a box collider around
 * the labels. Each frame, Update turns the camera depth dot product into a ratio and passes it to
 * the UpdateTextFade hook, which is empty here so subclasses can fill it. Subclasses use the
 * helpers to show or hide a text renderer and to size the collider.
 */
using System.Linq;
using Silphid.Extensions;
using TMPro;
using UnityEngine;

public class TextNode : Node {
    public TextMeshPro NameText;
    public Gradator NameGradator;
    public Transform Camera;
    public Transform CameraTarget;
    public float MinFadeDotProduct;

    private BoxCollider _boxCollider;
    /// <summary>
    /// Looked up on first use and cached; when no BoxCollider exists the field stays null, so the
    /// lookup runs again on each access.
    /// </summary>
    protected BoxCollider BoxCollider => _boxCollider ?? (_boxCollider = GetComponent<BoxCollider>());

    protected virtual void Update() {
        float dotProduct = CameraUtils.GetDotProductForDepth(transform.position, Camera.position, CameraTarget.position);
        // Maps the dot product against the range from MinFadeDotProduct to 1 before handing it to
        // the hook.
        float textFadeAlpha = dotProduct.Ratio(MinFadeDotProduct, 1f);
        UpdateTextFade(textFadeAlpha);
    }

    protected virtual void UpdateTextFade(float depthAlpha) {
    }

    public override void SetCollidersEnabled(bool value) {
        base.SetCollidersEnabled(value);
        if (BoxCollider != null) BoxCollider.enabled = value;
    }

    protected void UpdateTextFade(TextMeshPro text, float alpha) {
        alpha = alpha.Clamp();

        // The alpha only switches the renderer on or off: any clamped value not almost zero shows
        // the text fully.
        bool visible = !alpha.IsAlmostZero();

        text.renderer.enabled = visible;
    }

    protected void SetTextCollider(params TextMeshPro[] texts) {
        // The collider centre is the average of the texts' local positions; an empty array makes
        // Aggregate throw.
        var center = texts.Select(t => t.transform.localPosition).Aggregate((x, y) => x + y) / texts.Length;
        var rotation = transform.rotation;
        // Rotation is set to identity while the meshes are measured and restored afterwards.
        transform.rotation = Quaternion.identity;
        var bounds = new Bounds(center, Vector3.zero);
        texts.ForEach(
            t => {
                t.ForceMeshUpdate();
                // Each mesh's bounds are in its text's space: moved by the text's local position.
                t.textInfo.meshInfo.Select(mi => mi.mesh.bounds)
                    .ForEach(b => bounds.Encapsulate(new Bounds(b.center + t.transform.localPosition, b.size)));
            }
        );
        transform.rotation = rotation;
        BoxCollider.center = center;
        // Uses the measured width, half the measured height and zero depth, centred on the
        // averaged position rather than on the bounds centre.
        BoxCollider.size = new Vector3(bounds.size.x, bounds.size.y * 0.5f, 0);
    }
}
