using UnityEngine;

public class DiceRoll : MonoBehaviour
{
    public Rigidbody rigidbody;
    public Vector3 forceVector;
    public Vector3 torqueVector;
    // Start is called before the first frame update
    void Start()
    {
        // Impulse mode applies the whole push and spin at once, on the first frame.
        rigidbody.AddForce(forceVector, ForceMode.Impulse);
        rigidbody.AddTorque(torqueVector, ForceMode.Impulse);
    }
}
