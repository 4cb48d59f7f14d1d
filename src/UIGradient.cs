using UnityEngine;

/// <summary>
/// Gradient tint of the Graphic on the same object (its vertex colours in the engine's mesh
/// effect). ColorHelper sets it to the accent gradient and the Graphic's own colour to white.
/// </summary>
public class UIGradient : MonoBehaviour
{
    [SerializeField] private Gradient effectGradient;

    public Gradient EffectGradient
    {
        get { return effectGradient; }
        set { effectGradient = value; }
    }
}
