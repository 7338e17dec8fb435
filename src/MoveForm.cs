using UnityEngine;

public class MoveForm : MonoBehaviour
{
    public float speed;
    private Rigidbody rb;
    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        
    }

    // Update is called once per frame
    void Update()
    {
        // The speed grows with time since scene load. For example, speed 2 at 5 s gives velocity
        // 10.
        rb.velocity = new Vector3(0,0,speed*Time.timeSinceLevelLoad);
        
    }
}
