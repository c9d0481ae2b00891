using UnityEngine;

public class Explosion : MonoBehaviour, ISpawnable
{
    public Transform shockwave;
    public Renderer shockwaveRenderer;
    
    private MaterialPropertyBlock block;

    public void OnSpawn()
    {
        Material original = shockwaveRenderer.sharedMaterial;
        // The per-renderer copy is tinted, so the shared asset is left alone.
        Material mat = shockwaveRenderer.material;

        BBJuice.Juice(this, t =>
        {
            shockwave.localScale = Vector3.one * BBMath.Lerp(0, 20, t);
            mat.color = BBMath.Lerp(Color.white, Color.black, t);
        }, 1, BBJuice.Options.TweenCircOut().CallbackEnd(o =>
        {
            // Puts the shared material back before recycling, so reuse never keeps the tinted
            // copy; the copy is destroyed, as each spawn makes a new one.
            shockwaveRenderer.sharedMaterial = original;
            Destroy(mat);
            ObjectFactory.Recycle(gameObject);
        }));
    }

    public void OnRecycle()
    {
    }
}
