using UnityEngine;
using UnityEngine.Android;

public class CameraPermission : MonoBehaviour
{
    // Start is called before the first frame update
    private GameObject dialog = null;
    void Start()
    {
        if (!Permission.HasUserAuthorizedPermission("android.permission.CAMERA"))
        {
            Permission.RequestUserPermission("android.permission.CAMERA");
            dialog = new GameObject();
        }
    }

    void OnGUI()
    {
        if (!Permission.HasUserAuthorizedPermission("android.permission.CAMERA"))
        {
            Application.Quit();
            return;
        }
        if (dialog != null)
        {
            Destroy(dialog);
        }
    }
}
