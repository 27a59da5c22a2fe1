/*
 * Guards mainInputField against a sudden empty value. When its text turns empty, the last
 * non-empty text is put back and a short frame count starts in Update. If editing ends first, the
 * restored text stays; otherwise the field and the saved text are cleared. The other three fields
 * are read only for focus logging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TestInput : MonoBehaviour
{

    public InputField mainInputField;  //名字
    public InputField mainInputField1;  //生日
    public InputField mainInputField2;  //邮箱
	public InputField mainInputField3;  //QQ
	
	/// <summary>
	/// backtext is the last non-empty text; isFocusChange marks a restore in progress; isEndEdit
	/// records that onEndEdit arrived during that restore.
	/// </summary>
	private string backtext ;
    private bool isFocusChange ;
    private bool isEndEdit ;
    
    /// <summary>
    /// Counts frames since a restore; Update acts once it passes 5.
    /// </summary>
    private int waitFrame;
    
    //1输入法步骤
    private int status ;

    public void Start()
    {
        mainInputField.onValueChange.AddListener(delegate {
            ValueChangeCheck();
        }
        );

        mainInputField.onEndEdit.AddListener(delegate(string text)
        {
            Debug.Log(this.gameObject.name + " ValueEndEditCheck: Input chars : " + text + isFocusChange + isEndEdit);
            Debug.Log(mainInputField1.name + "Is focus " + mainInputField1.isFocused
                + "," + mainInputField2.name + "Is focus "
                + mainInputField2.isFocused + "," + mainInputField3.name + "Is focus "
                + mainInputField3.isFocused);

            // An end of edit during a restore marks the restore finished. It also ends the status
            // 1 phase, so Update stops counting and the restored text is kept.
            if (isFocusChange)
            {
                isEndEdit = true;
                waitFrame = 0;
            }
            if (status == 1)
            {
                waitFrame = 0;
                status = 0;
            }

        }
        );
        isFocusChange = false;
        isEndEdit = false;
        waitFrame = 0;
        
       
    }


    public void ValueChangeCheck()
    {
        Debug.Log(this.gameObject.name + " ValueChangeCheck : Input chars : " + mainInputField.text + "  "
            + isFocusChange + isEndEdit + waitFrame);
        Debug.Log(mainInputField1.name + "Is focus " + mainInputField1.isFocused
            + "," + mainInputField2.name + "Is focus "
            + mainInputField2.isFocused + "," + mainInputField3.name + "Is focus "
            + mainInputField3.isFocused);
        // On empty text with no count running and status 0, both blocks run, restoring backtext
        // and entering status 1. Non-empty text is saved as backtext and clears the restore state.
        if (mainInputField.text.Length == 0)
        {
            
                if (waitFrame <= 0)
                {
                    //计时之前的输入
                    mainInputField.text = backtext;
                    isFocusChange = true;
                    isEndEdit = false;
                    waitFrame = 0;
                }
                if (status == 0)
                {
                    //计时之前的输入
                    mainInputField.text = backtext;
                    isFocusChange = true;
                    isEndEdit = false;
                    waitFrame = 0;
                    status = 1;
                }
            
            

        }
        else
        {
            
            isFocusChange = false;
            backtext = mainInputField.text;
            status = 0;
        }

    }

    public void ValueEndEditCheck(string text)
    {
        Debug.Log("ValueEndEditCheck: Input chars : " + text);
    }

    public void Update()
    {
        // During a restore with status 1 the counter rises by 2 per frame, reaching 6 and passing
        // 5 on the third frame; with status 0 it is reset every frame.
        if (isFocusChange && !isEndEdit)
        {
            waitFrame++;
            Debug.Log("Update : waitFrame ++");
        }
        if (status == 1)
        {
            waitFrame++;
        }
        else
        {
            waitFrame = 0;
        }

        if (waitFrame>5)
        {
            //重置/清空输入
            if (isFocusChange && !isEndEdit)
            {
                mainInputField.text = string.Empty;
                waitFrame = 0;
                backtext = string.Empty;
                isFocusChange = false;
                isEndEdit = false;
                Debug.Log("Update : waitFrame>3, isFocusChange && !isEndEdit");
            }
            if (status == 1)
            {
                waitFrame = 0;
                status = 0;
            }
            // If the end of edit did arrive, the restore state is cleared but the text is kept.
            if (isEndEdit&&isFocusChange)
            {
                waitFrame = 0;
                backtext = string.Empty;
                isFocusChange = false;
                isEndEdit = false;
                Debug.Log("Update : waitFrame>3, isEndEdit && isFocusChange");
            }
            waitFrame = 0;
            Debug.Log("Update : waitFrame =0");
        }
    }
}
