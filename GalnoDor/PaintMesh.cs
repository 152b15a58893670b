/*
 * Each frame, casts a ray from the mouse through the main camera. When the ray hits a mesh
 * collider, a brushCursor copy is spawned under TextureQuad at the hit's texture coordinate, so
 * every frame with a hit adds one more object.
 */
using UnityEngine;

public class PaintMesh : MonoBehaviour {

    public GameObject brushCursor;

    [SerializeField]
    private Camera TextureCamera;

    [SerializeField]
    private GameObject TextureQuad;

    private float quadSize;

	void Start () 
    {   
        // World-space width of the quad's renderer bounds, read once.
        quadSize =  TextureQuad.GetComponent<MeshRenderer>().bounds.size.x;
        
	}
	
	void Update () 
    {   
        Vector3 uvWorldPosition = Vector3.zero;
        if(HitTestUVPosition(ref uvWorldPosition))
        {   
            GameObject brushObj = GameObject.Instantiate(brushCursor, Vector3.zero, Quaternion.identity, TextureQuad.transform);
            Debug.Log("uvWorldPosition"+uvWorldPosition);

            // The UV is recentred on the quad and only y is scaled by half the quad width: UV
            // (0.75, 0.25) with quadSize 4 gives (0.25, -0.5).
            brushObj.transform.localPosition = uvWorldPosition- new Vector3(.5f,.5f,0);
            brushObj.transform.localPosition = new Vector3(brushObj.transform.localPosition.x, brushObj.transform.localPosition.y * quadSize/2 , brushObj.transform.localPosition.z);
            brushObj.transform.localScale = Vector3.one*.02f;
        }

    }

    private bool HitTestUVPosition(ref Vector3 uvWorldPosition)
    {   
        Vector3 cursorPos = Input.mousePosition;
        Vector3 cursorScreenPosition = new Vector3(cursorPos.x, cursorPos.y, 0);

        Ray screenRay = Camera.main.ScreenPointToRay(cursorScreenPosition);
        RaycastHit hit;
        
        
        // textureCoord is only meaningful for MeshCollider hits, and only hits within 200 units
        // count.
        if (Physics.Raycast(screenRay, out hit, 200)) 
        {   
            MeshCollider meshCollider = hit.collider as MeshCollider;
            if (meshCollider == null || meshCollider.sharedMesh == null)
                return false;
            
            Vector2 pixelUV = new Vector2(hit.textureCoord.x, hit.textureCoord.y);
            uvWorldPosition.x = pixelUV.x;
            uvWorldPosition.y = pixelUV.y;
            uvWorldPosition.z = 0.0f;
            return true;
        }
        
        return false;
            
    }
}
