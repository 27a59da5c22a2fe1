/*
 * Swaps avatar part sets each frame from a scroll selection. While action is 1, Update feeds part3
 * or part4 into assembler[0], or part1 or part2 into assembler[1], chosen by ss.SelectedIndex and
 * by whether whole[0] is active, then clears action. The final check raises action again whenever
 * showIndex differs from cur.
 */
using UnityEngine;
public class CurrentShow : MonoBehaviour {
	private Transform current;
	public int showIndex;
	public int whole_index;
	public int action;
	public int cur;
	public GameObject[] target;
	public GameObject[] target2;
	public GameObject[] whole;
	public AvatarAssembler[] assembler;
	public AvatarPart[] part1;
	public AvatarPart[] part2;
	public AvatarPart[] part3;
	public AvatarPart[] part4;
	public ScrollSelector ss;
	// Use this for initialization
	void Start () {
		showIndex = 0;
		whole_index = 0;
		action = 0;
		cur = 0;
		Debug.Log (Application.persistentDataPath + "   Application.persistentDataPath");
	}
	
	// Update is called once per frame
	void Update () {
		showIndex = ss.SelectedIndex;
		if (whole [0].gameObject.activeSelf)
			whole_index = 0;
		else
			whole_index = 1;
		
		if(transform.name.Equals("HairStyleSample1")){
			transform.FindChild("Unselected/AvatarIcon").gameObject.SetActive(false);
			transform.FindChild("Unselected/AvatarIcon2").gameObject.SetActive(true);
			transform.FindChild("Selected/AvatarIcon").gameObject.SetActive(false);
			transform.FindChild("Selected/AvatarIcon2").gameObject.SetActive(true);
			if(transform.FindChild("Selected").gameObject.activeSelf){
				// When the selection differs from cur, cur is set to 1 if Selected is active or 0
				// if not, and action is raised.
				if(showIndex!=cur){
					action = 1;
					cur=1;
				}
			}else{
				if(showIndex!=cur){
					action = 1;
					cur=0;
				}
			}
		}
		if (whole_index == 0) {
			if (showIndex == 1 && action == 1) { // change to H
				// The set is applied only while target2[0] lacks that child. If the child is
				// present, action stays 1 and the check repeats next frame.
				if(target2[0].transform.FindChild("ma035_pl_m_wst")==null){
					for(int i=0;i<part3.Length;++i)
						assembler[0].SetAvatarPart (part3[i]);
					action = 0;
				}
			}
			if (showIndex == 0 && action == 1) { // change to P
				for(int i=0;i<part4.Length;++i)
					assembler[0].SetAvatarPart (part4[i]);
				action = 0;
			}
		}
		else{
			
			if (showIndex == 1 && action == 1) { // change to H
				
				if(target2[1].transform.FindChild("ma035_pl_f_wst_app")==null){
					assembler[1].SetAvatarPart(part1[0]);
					for(int i=0;i<part1.Length;++i)
						assembler[1].SetAvatarPart (part1[i]);
					action = 0;
				}
			}
			if (showIndex == 0 && action == 1) { // change to P
										
				assembler[1].SetAvatarPart(part2[1]);
				for(int i=0;i<part2.Length;++i)
					assembler[1].SetAvatarPart (part2[i]);
				action = 0;
			}
		}
		// On any object other than HairStyleSample1, cur stays 0. With showIndex 1, action is
		// raised after every pass, and the child check above is what stops repeat application.
		if (showIndex != cur)
			action = 1;
		
	}
}
