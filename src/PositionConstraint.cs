/*
 * At Start and every frame, copies the chosen axes of Target's world position onto this object and
 * leaves the other axes at their own values. For example, with only Y_Constraint off, the object
 * follows the target in x and z but keeps its own height.
 */
using UnityEngine;

public class PositionConstraint : MonoBehaviour
{
    public Transform Target;

    public bool X_Constraint = true;
    public bool Y_Constraint = true;
    public bool Z_Constraint = true;

    private void UpdateConstraint()
    {
        Vector3 position = transform.position;

        if (X_Constraint) position.x = Target.position.x;
        if (Y_Constraint) position.y = Target.position.y;
        if (Z_Constraint) position.z = Target.position.z;

        transform.position = position;
    }

	// Use this for initialization
	void Start () {
        UpdateConstraint();
	}
	
	// Update is called once per frame
	void Update () {
        UpdateConstraint();
	}
}
