/*
 * Each frame sets the light's intensity and the object's uniform scale to the same random value
 * between 0.2 and 1.0.
 */
using UnityEngine;

[System.Serializable]
public  class StrobeLight : MonoBehaviour
{
    public  virtual void Update()
    {
        float intensity = 0.2f + UnityEngine.Random.Range(0.0f, 0.8f);
        GetComponent<Light>().intensity = intensity;
        (transform).localScale = new Vector3(1, 1, 1) * intensity;
    }
}
