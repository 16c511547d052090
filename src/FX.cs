using System.Collections;
using UnityEngine;

/// <summary>
/// Shot effect of a firearm: a tracer from the barrel to the hit point, or along the ray to Range,
/// shown for TracerTime seconds. Without a line given, the weapon's own LineRenderer is used.
/// </summary>
public class FX : MonoBehaviour
{
    [SerializeField]
    LineRenderer line;

    [SerializeField]
    float Range = 5000f;

    [SerializeField]
    float TracerTime = 0.05f;

    public void Shoot(Ray ray, RaycastHit hit)
    {
        Shoot(ray, hit, OwnLine());
    }

    public void Shoot(Ray ray, RaycastHit hit, LineRenderer tracer)
    {
        Draw(tracer, ray.origin, hit.point);
    }

    public void Shoot(Ray ray)
    {
        Shoot(ray, OwnLine());
    }

    public void Shoot(Ray ray, LineRenderer tracer)
    {
        Draw(tracer, ray.origin, ray.GetPoint(Range));
    }

    LineRenderer OwnLine()
    {
        if (line == null)
            line = GetComponent<LineRenderer>();
        return line;
    }

    void Draw(LineRenderer tracer, Vector3 from, Vector3 to)
    {
        tracer.SetPosition(0, from);
        tracer.SetPosition(1, to);
        tracer.enabled = true;
        StartCoroutine(HideTracer(tracer));
    }

    IEnumerator HideTracer(LineRenderer tracer)
    {
        yield return new WaitForSeconds(TracerTime);
        tracer.enabled = false;
    }
}
