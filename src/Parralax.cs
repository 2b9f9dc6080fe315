/*
 * Places this object at its start position plus the camera position scaled per axis. For example,
 * with camera x at 10 and parralaxEffect 0.5 the layer shifts 5, so it appears to lag behind the
 * camera.
 */
using UnityEngine;

public class Parralax : MonoBehaviour
{
    float startPosX, startPosY;
    [SerializeField] private GameObject cam;
    [SerializeField] private float parralaxEffect;
    [SerializeField] private float yEffect;

    void Start()
    {
        startPosX = transform.position.x;
        startPosY = transform.position.y;
    }

    private void Update()
    {
        float xShift = cam.transform.position.x * parralaxEffect;
        float yShift = cam.transform.position.y * yEffect;

        transform.position = new Vector3(startPosX + xShift, startPosY + yShift, transform.position.z);
    }
}
