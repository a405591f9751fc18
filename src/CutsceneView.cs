/*
 * Sizes and places a mesh in front of a camera so it matches the camera's view. It also converts
 * between ratios, sides and local positions on that mesh for cutscene elements kept under
 * Elements.
 */
using UnityEngine;
using UnityEngine.UI;

public class CutsceneView : MonoBehaviour
{
    [SerializeField] private MeshRenderer m_Renderer;
    [SerializeField] private Camera       m_Camera;
    [SerializeField] private MeshRenderer m_Background;
    [SerializeField] private Transform    m_Elements;

    public const float LOCAL_SIZE = 10f;

    public Transform Elements
    {
        get { return m_Elements; }
    }

    public MeshRenderer Background
    {
        get { return m_Background; }
    }

    private void Awake()
    {
        AnchorToCamera();
    }

    private void AnchorToCamera()
    {
        // With an orthographicSize of 5, height is 1 and, at 1920×1080, width is about 1.78; the
        // scale goes on x and z, leaving y at 1.
        float height = m_Camera.orthographicSize * 0.2f;
        float width  = height * Screen.width / Screen.height;
        transform.localScale = new Vector3(width, 1f, height);

        Vector3 camera_pos = m_Camera.transform.position;
        // Placed LOCAL_SIZE units in front of the camera along z.
        transform.position = new Vector3(camera_pos.x, camera_pos.y, camera_pos.z + LOCAL_SIZE);
    }

    public float GetWorldSidePosition(SideType i_Side)
    {
        // The side's integer value multiplies the renderer's half-width: 1 gives the right edge of
        // its bounds, 0 the centre.
        return transform.position.x + (m_Renderer.bounds.extents.x * (int)i_Side);
    }

    public float GetLocalSidePosition(SideType i_Side)
    {
        return WorldToLocalPosition(new Vector3(GetWorldSidePosition(i_Side), 0f, 0f)).x;
    }

    public Vector3 WorldToLocalPosition(Vector3 i_WorldPosition)
    {
        return transform.InverseTransformPoint(i_WorldPosition);
    }

    public float GetRatioPosition(float i_Percentage)
    {
        // Maps 0–1 onto -5 to 5: 0.25 gives -2.5 and 0.5 gives 0.
        return (LOCAL_SIZE * i_Percentage) - LOCAL_SIZE * .5f;
    }

    public float GetRatioHeightPosition(float i_Percentage)
    {
        return (LOCAL_SIZE * i_Percentage) - LOCAL_SIZE * .5f;
    }

    public Vector3 GetPositionRatio(Vector3 i_Position)
    {
        return m_Camera.WorldToViewportPoint(i_Position);
    }

    public void Clear()
    {
        // Loops backwards; Destroy waits until the end of the frame, so child indexes stay valid
        // during the loop.
        for (int i = Elements.childCount - 1; i >= 0; i--)
            Destroy(Elements.GetChild(i).gameObject);
    }
}
