/*
 * Sets the main camera's orthographic size so the screen width spans about five world units; a
 * 1080×1920 screen gives about 4.54.
 */
using UnityEngine;

public class CameraContoller : MonoBehaviour
{

    float screenWidth;
    float screenHeight;

    public static float boundX;
    public static float boundY;



    void Start()
    {
        var cam = Camera.main;
        screenWidth = cam.pixelWidth;
        screenHeight = cam.pixelHeight;
        var unitWidth = screenWidth / 5;
        cam.orthographicSize = (screenHeight / (2f * unitWidth)) + 0.1f;
    }
}
