/*
 * Asks for Android camera permission at start and quits the app if it is denied. A placeholder
 * GameObject marks a pending request; OnGUI checks it on each GUI pass and destroys it once
 * permission is granted.
 */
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
            PermissionCallbacks callbacks = new PermissionCallbacks();
            callbacks.PermissionDenied += permission => Application.Quit();
            Permission.RequestUserPermission("android.permission.CAMERA", callbacks);
            // Created only when a request is made, so OnGUI can tell a pending request from none
            // and quit in the latter case.
            dialog = new GameObject();
        }
    }

    void OnGUI()
    {
        if (!Permission.HasUserAuthorizedPermission("android.permission.CAMERA"))
        {
            if (dialog == null)
            {
                Application.Quit();
            }
            return;
        }
        if (dialog != null)
        {
            Destroy(dialog);
        }
    }
}
