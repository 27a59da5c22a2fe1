/*
 * Activates its own GameObject when passed false, deactivates it when passed true.
 */
using UnityEngine;

public class InversedActive : MonoBehaviour {

    public void SetInversedActive(bool disabled)
    {
        gameObject.SetActive(!disabled);
    }

}
