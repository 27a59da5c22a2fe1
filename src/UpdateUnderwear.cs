/*
 * Polls UpdateTarget.update_gender each frame and, when it is 1, resyncs the underwear selection;
 * the flag is cleared in LateUpdate, after every UpdateUnderwear has read it. UpdateItem uses
 * CurrentWhole.currentWhole to choose target[0] or target[1],
 * then picks scroll index 0 or 1 by whether a named child exists there. It shows this object's
 * Selected or Unselected child to match and sets UpdateTarget.update_underwear to 1.
 */
using UnityEngine;

public class UpdateUnderwear : MonoBehaviour {
    public ScrollSelector ss;
    public GameObject[] item1;
    public GameObject[] item2;
    public GameObject[] target;
    private CurrentWhole cw;
    public int test;
	// Use this for initialization
    void Start()
    {


    }
    void Update()
    {

        // Clearing the flag in LateUpdate makes each signal run UpdateItem once in every component.
        if (UpdateTarget.update_gender == 1)
        {
            UpdateItem();
        }
    }   
    void LateUpdate()
    {
        UpdateTarget.update_gender = 0;
    }

    private void UpdateItem()
    {

        if (CurrentWhole.currentWhole == 0)
        {

            // Index 1 is chosen when the named child is present under the target, otherwise index
            // 0; the female branch below applies the same rule to target[1].
            if (target[0].transform.Find("ma035_pl_m_wst") == null)
            {
                test = ss.SelectedIndex;
                ss.SelectedIndex = 0;
            }
            else
            {
                test = ss.SelectedIndex;
                ss.SelectedIndex = 1;
            }

        }
        else if (CurrentWhole.currentWhole == 1)
        {
            test = CurrentWhole.currentWhole;
            if (target[1].transform.Find("ma035_pl_f_wst_app") == null)
            {
                ss.SelectedIndex = 0;
                test = ss.SelectedIndex;

            }
            else
            {
                ss.SelectedIndex = 1;
                test = ss.SelectedIndex;

            }

        }
        // The object named HairStyleSample0 stands for index 0 and shows Selected when index 0 is
        // chosen; any other object shows Selected when index 1 is chosen.
        if (ss.SelectedIndex == 0)
        {
            if (this.transform.name.Equals("HairStyleSample0"))
            {
                transform.FindChild("Unselected").gameObject.SetActive(false);
                transform.FindChild("Selected").gameObject.SetActive(true);
            }
            else
            {
                transform.FindChild("Unselected").gameObject.SetActive(true);
                transform.FindChild("Selected").gameObject.SetActive(false);
            }

        }
        else
        {
            if (this.transform.name.Equals("HairStyleSample0"))
            {
                transform.FindChild("Unselected").gameObject.SetActive(true);
                transform.FindChild("Selected").gameObject.SetActive(false);
            }
            else
            {
                transform.FindChild("Unselected").gameObject.SetActive(false);
                transform.FindChild("Selected").gameObject.SetActive(true);

            }           
        }



        UpdateTarget.update_underwear = 1;
    
    }
}
