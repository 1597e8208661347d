using UnityEngine;
using UnityEngine.UI;

public class MapInfoCollection : MonoBehaviour
{
    public Button Button;
    public GameObject Diorama;
    public GameObject Lock;
    public GameObject Flag;
    public GameObject MapName;

    // Start is called before the first frame update
    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }
}
