using UnityEngine;

public class CameraHandler : MonoBehaviour
{
    private Camera cam;
    private Vector3 lastPanPosition;
    private int panFingerId; // Touch mode only

    private bool wasZoomingLastFrame; // Touch mode only
    private Vector2[] lastZoomPositions; // Touch mode only

    private static readonly float PanSpeed = 20f;
    
    private static readonly float ZoomSpeedTouch = 0.1f;
    private static readonly float ZoomSpeedMouse = 0.5f;
     
    public float Dif;
    
    public float[] BoundsX = new float[] {-10, 5};
    public float[] BoundsZ = new float[] {-18, -4};
    
    public float[] ZoomBounds = new float[] {10f, 85f};

    private void Awake()
    {
        cam = GetComponent<Camera>();
    }

    private void Update()
    {
        // WebGL uses mouse input even on touch devices.
        if (Input.touchSupported && Application.platform != RuntimePlatform.WebGLPlayer)
        {
            HandleTouch();
        }
        else
        {
            HandleMouse();
        }
        
        // Pan bounds grow as the camera zooms in: with ZoomBounds 10 to 85 and size 35, Dif is 50
        // and x and z are each clamped to -50..50.
        Dif = ZoomBounds[1] - cam.orthographicSize;
        BoundsX[0] = -Dif;
        BoundsX[1] = Dif;
        BoundsZ[0] = -Dif;
        BoundsZ[1] = Dif;
    }

    void HandleTouch()
    {
        switch (Input.touchCount)
        {
            case 1: // Panning
                wasZoomingLastFrame = false;

                // If the touch began, capture its position and its finger ID.
                // Otherwise, if the finger ID of the touch doesn't match, skip it.
                var touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    lastPanPosition = touch.position;
                    panFingerId = touch.fingerId;
                }
                else if (touch.fingerId == panFingerId && touch.phase == TouchPhase.Moved)
                {
                    PanCamera(touch.position);
                }

                break;

            case 2: // Zooming
                Vector2[] newPositions = {Input.GetTouch(0).position, Input.GetTouch(1).position};
                // The first pinch frame only records positions, so the zoom uses a distance change
                // between two real frames.
                if (!wasZoomingLastFrame)
                {
                    lastZoomPositions = newPositions;
                    wasZoomingLastFrame = true;
                }
                else
                {
                    // Zoom based on the distance between the new positions compared to the 
                    // distance between the previous positions.
                    var newDistance = Vector2.Distance(newPositions[0], newPositions[1]);
                    var oldDistance = Vector2.Distance(lastZoomPositions[0], lastZoomPositions[1]);
                    // A widening pinch gives a positive offset, which shrinks orthographicSize and
                    // zooms in.
                    var offset = newDistance - oldDistance;

                    ZoomCamera(offset, ZoomSpeedTouch);

                    lastZoomPositions = newPositions;
                }

                break;

            default:
                wasZoomingLastFrame = false;
                break;
        }
    }

    void HandleMouse()
    {
        // On mouse down, capture it's position.
        // Otherwise, if the mouse is still down, pan the camera.
        if (Input.GetMouseButtonDown(0))
        {
            lastPanPosition = Input.mousePosition;
        }
        else if (Input.GetMouseButton(0))
        {
            PanCamera(Input.mousePosition);
        }

        // Check for scrolling to zoom the camera
        var scroll = Input.GetAxis("Mouse ScrollWheel");
        ZoomCamera(scroll, ZoomSpeedMouse);
    }

    void PanCamera(Vector3 newPanPosition)
    {
        // Determine how much to move the camera
        var offset = cam.ScreenToViewportPoint(lastPanPosition - newPanPosition);
        var move = new Vector3(offset.x * PanSpeed, 0, offset.y * PanSpeed);
        
        // Perform the movement
        transform.Translate(move, Space.World);
        
        var pos = transform.position;

        pos.x = Mathf.Clamp(pos.x, BoundsX[0], BoundsX[1]);
        pos.z = Mathf.Clamp(pos.z, BoundsZ[0], BoundsZ[1]);

        transform.position = pos;

        // Cache the position
        lastPanPosition = newPanPosition;
    }

    void ZoomCamera(float offset, float speed)
    {
        // Skipping a zero offset avoids clamping the size every frame while no scroll happens.
        if (offset == 0)
        {
            return;
        }

        cam.orthographicSize = Mathf.Clamp(cam.orthographicSize - offset * speed, ZoomBounds[0], ZoomBounds[1]);
    }
}
