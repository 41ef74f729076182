using UnityEngine;

public class ModelRotator : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 eulerAngles = transform.eulerAngles;
        // One degree per frame, so the speed follows the frame rate: 60 fps gives 60 degrees per
        // second.
        eulerAngles.z += 1.0f;
        transform.eulerAngles = eulerAngles;
    }
}
