using UniRx;
using UnityEngine;

/// <summary>
/// A grade, usually from 0 to 1, shared by the nodes, lines, materials and views that fade with it.
/// </summary>
public class Gradator : MonoBehaviour
{
    private readonly FloatReactiveProperty _grade = new FloatReactiveProperty();

    public IReadOnlyReactiveProperty<float> Grade => _grade;

    public void GradeTo(float grade) => _grade.Value = grade;
}
