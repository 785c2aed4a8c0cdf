using UnityEngine;

public class particleSorting : MonoBehaviour
{

    public string layerName = "FireEffect";

    // Use this for initialization
    void Start()
    {
        GetComponent<ParticleSystem>().GetComponent< Renderer> ().sortingOrder = 1;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
