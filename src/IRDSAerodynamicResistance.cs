using UnityEngine;

public class IRDSAerodynamicResistance : MonoBehaviour
{
    public Vector3 dragCoefficients = new Vector3(3, 4, 0.5f);
    private float airDensity;
    private float speedMS;
    private float resistanceKN;
    private Transform body_transform;
    private Rigidbody body;

    public Vector3 GetCoefficients()
    {
        return dragCoefficients;
    }

    public void SetCoefficients(Vector3 Value)
    {
        this.dragCoefficients = Value;
    }

    void Start()
    {
        this.body_transform = this.transform;
        this.body = this.GetComponent<Rigidbody>();
    }

    /// <summary>
    /// Drag is 0.5 * z * 1.29 * v², and only the z coefficient is used. For z = 0.5 at 10 m/s: 0.5
    /// * 0.5 * 1.29 * 100 = 32.25 N.
    /// </summary>
    void FixedUpdate()
    {
        // on ignore la verticalité des forces
        // on ignore l'orientation des forces
        // on ignore les tourbillons de l'air
        if (Time.timeScale != 0)
        {
            // densité de l'air : 1.29 kg / m3
            float magnitude = 0.5f * dragCoefficients.z * 1.29f * this.body.velocity.sqrMagnitude;
            // force dans le sens opposé à la marche
            this.body.AddForce(-this.body.velocity.normalized * magnitude);
        }
    }
}
