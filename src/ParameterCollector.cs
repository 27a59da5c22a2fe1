/*
 * Keeps an avatar's settings as values keyed by slash paths such as /Face/Eye/EyeColor, and pushes
 * each value onto the male or female model. SetParam stores the value in Params and applies it
 * through the first Param setting whose pattern matches. It then re-applies the stored values of
 * that setting's trigger targets, so a newly swapped part picks up the current colours, weights
 * and tattoo. The /Gender value chooses which customizer, assembler and part lists every other
 * member uses, and changing it clears Params and rebuilds the defaults. Params can be saved to
 * XML, loaded from XML, replaced by a random preset file, or flattened into an escaped upload
 * string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Xml;
using System.IO;
public class ParameterCollector : MonoBehaviour
{
    /// <summary>
    /// Describes how paths matching Pattern are applied: Type picks the setter in SetParam,
    /// ValueType tells LoadFromXML how to parse the saved text, and Default records the starting
    /// value.
    /// </summary>
    public class Param
    {
        /// <summary>
        /// Plain paths keep Regex null and are matched by exact string equality; plain means
        /// slash-separated word segments, as checked by PlainPathRegex. Any other pattern is
        /// compiled, unanchored, so /Face/[0-9a-zA-Z_]+ also matches inside longer paths such as
        /// /Face/Eye/EyeColor.
        /// </summary>
        private static Param NewParam(string pattern, object defValue, ParamType type)
        {
            Param param = new Param();
            param.Pattern = pattern;
            if (!PlainPathRegex.IsMatch(param.Pattern))
                param.Regex = new Regex(param.Pattern);
            param.Default = defValue;
            param.Type = type;
            return param;
        }
        /// <summary>
        /// ValueType comes from the default's runtime type, so a 0f default makes the saved value
        /// parse as float and a Color default as Color. MaterialTypes holds the shader names whose
        /// materials receive the value.
        /// </summary>
        public static Param NewMaterialParam(string pattern, object defaultValue, string mtlParam, params string[] mtlTypes)
        {
            Param param = NewParam(pattern, defaultValue, ParamType.MaterialParam);
            param.MaterialParam = mtlParam;
            param.MaterialTypes = new HashSet<string>(mtlTypes);
            param.Default = defaultValue;
            param.ValueType = defaultValue.GetType();
            return param;
        }
        public static Param NewFaceWeight(string pattern, object defaultValue)
        {
            Param param = NewParam(pattern, defaultValue, ParamType.FaceWeight);
            param.ValueType = typeof(float);
            return param;
        }
        /// <summary>
        /// avatarPart names both the part list and the set type that SetAvatarIndex looks up.
        /// </summary>
        public static Param NewAvatarIndex(string pattern, object defaultValue, string avatarPart)
        {
            Param param = NewParam(pattern, defaultValue, ParamType.AvatarIndex);
            param.AvatarPart = avatarPart;
            param.ValueType = typeof(int);
            return param;
        }
        public static Param NewTattooIndex(string pattern, object defaultValue)
        {
            Param param = NewParam(pattern, defaultValue, ParamType.TattooIndex);
            param.ValueType = typeof(int);
            return param;
        }
        public static Param NewGender(string pattern, object defaultValue)
        {
            Param param = NewParam(pattern, defaultValue, ParamType.Gender);
            param.ValueType = typeof(AvatarGender);
            return param;
        }
        public static Param NewName(string pattern, object defaultValue)
        {
            Param param = NewParam(pattern, defaultValue, ParamType.Name);
            param.ValueType = typeof(string);
            return param;
        }
        public string Pattern;
        public ParamType Type;
        public System.Type ValueType;
        /// <summary>
        /// Null for plain paths; matching then falls back to comparing Pattern.
        /// </summary>
        public Regex Regex;
        public object Default;
        public HashSet<string> MaterialTypes;
        public string MaterialParam;
        public string AvatarPart;
        /// <summary>
        /// Settings whose stored values SetParam re-applies after a path of this setting is set;
        /// filled only by AddTrigger, and null when there are none.
        /// </summary>
        public HashSet<Param> TriggerList;
    }
    public FaceCustomizer FemaleCustomizer;
    public FaceCustomizer MaleCustomizer;
    public AvatarAssembler FemaleAvatar;
    public AvatarAssembler MaleAvatar;
    public AvatarPartList AvatarPartList_Male;
    public TattooList TattooList_Male;
    public AvatarPartList AvatarPartList_Female;
    public TattooList TattooList_Female;
    /// <summary>
    /// Checked in insertion order and the first match wins, so the exact /Face paths must stay
    /// ahead of the face-weight pattern that would also match them.
    /// </summary>
    List<Param> paramSettings = new List<Param>();
    /// <summary>
    /// Current value of every path set so far; SetGender clears it down to /Gender alone.
    /// </summary>
    public Dictionary<string, object> Params = new Dictionary<string, object>();
    bool initialized;
    /// <summary>
    /// True only while Initialize runs; it stops SetParam from following triggers and stops the
    /// properties below from re-entering Initialize.
    /// </summary>
    bool initializing;
    public string currentParamFile;
    public int currentParamIndex;
    public string currentShotFile;
    /// <summary>
    /// Matches one or more /word segments, e.g. /Face/Eye/EyeColor, but not /Face/[0-9a-zA-Z_]+
    /// because of its brackets.
    /// </summary>
    public static Regex PlainPathRegex = new Regex(@"^(/[0-9A-Za-z_]+)+$");
    public enum ParamType
    {
        Name,
        FaceWeight,
        MaterialParam,
        AvatarIndex,
        TattooIndex,
        Gender,
    }
    /// <summary>
    /// Male picks the male object; Female and Unknown both fall back to the female one. The cast
    /// needs /Gender to be present in Params, which Initialize and SetGender keep true.
    /// </summary>
    public FaceCustomizer Customizer
    {
        get
        {
            if (!this.initialized && !this.initializing)
                this.Initialize();
            if ((AvatarGender)GetParam("/Gender") == AvatarGender.Male)
                return MaleCustomizer;
            return FemaleCustomizer;
        }
    }
    /// <summary>
    /// Same gender choice as Customizer; the material, part, tattoo and shadow calls all act on
    /// whichever assembler this returns.
    /// </summary>
    public AvatarAssembler Avatar
    {
        get
        {
            if (!this.initialized && !this.initializing)
                this.Initialize();
            if ((AvatarGender)GetParam("/Gender") == AvatarGender.Male)
                return MaleAvatar;
            return FemaleAvatar;
        }
    }
    public AvatarPartList AvatarPartList
    {
        get
        {
            if (!this.initialized && !this.initializing)
                this.Initialize();
            if ((AvatarGender)GetParam("/Gender") == AvatarGender.Male)
                return AvatarPartList_Male;
            return AvatarPartList_Female;
        }
    }
    public TattooList TattooList
    {
        get
        {
            if (!this.initialized && !this.initializing)
                this.Initialize();
            if ((AvatarGender)GetParam("/Gender") == AvatarGender.Male)
                return TattooList_Male;
            return TattooList_Female;
        }
    }
    /// <summary>
    /// A null visited set marks a top-level call, the only kind that follows triggers beyond the
    /// setting it sets.
    /// </summary>
    public void SetParam(string path, object val)
    {
        SetParam(path, val, null);
    }
    void SetParam(string path, object val, HashSet<Param> visited)
    {
        // The raw value is stored before it is applied, so GetParam already sees it inside the
        // setters; only Gender replaces it with a converted value.
        Params[path] = val;
        Param param = null;
        // Only the first matching setting is applied. Example: /Face/Brow/mei_nei_shangxia matches
        // no exact path, then the face-weight pattern, and goes to SetFaceWeight; /Face/FaceIndex
        // is listed earlier and wins over that pattern. Name settings have no case here, so their
        // value is only stored.
        foreach (var par in paramSettings)
        {
            if ((par.Regex != null && par.Regex.IsMatch(path)) || (par.Regex == null && par.Pattern == path))
            {
                // do the setting
                switch (par.Type)
                {
                    case ParamType.AvatarIndex:
                        SetAvatarIndex(par, path, (int)val);
                        break;
                    case ParamType.FaceWeight:
                        SetFaceWeight(par, path, (float)val);
                        break;
                    case ParamType.MaterialParam:
                        SetMaterialParam(par, path, val);
                        break;
                    case ParamType.Gender:
                        // Storing the value as AvatarGender makes saved XML carry the enum name
                        // that LoadFromXML compares against, and keeps the casts in the properties
                        // working.
                        Params[path] = (AvatarGender)(int)val;
                        SetGender(par, path, (AvatarGender)(int)val);
                        break;
                    case ParamType.TattooIndex:
                        SetTattooIndex(par, path, (int)val);
                        break;
                }
                param = par;
                break;
            }
        }
        // During Initialize the defaults are set one by one and triggers are skipped.
        if (initializing)
            return;
        // A nested call records its setting here and so returns at the Contains check below.
        // Triggers therefore reach one level deep from the top-level call, and the top-level
        // setting itself is never added.
        if (visited != null)
            visited.Add(param);
        var triggerList = param.TriggerList;
        if (triggerList == null || triggerList.Count == 0)
            return;
        if (visited == null)
        {
            visited = new HashSet<Param>();
        }
        else if (visited.Contains(param))
            return;
        // Example: setting /Face/FaceIndex to 2 swaps the face part, then re-sends each stored
        // /Face weight, eye colour, eyeball size, melanin and tattoo index so they land on the new
        // face.
        foreach (var t in param.TriggerList)
        {
            // A plain target re-applies only its own stored value, and only if it has been set.
            if (t.Regex == null)
            {
                object valOut = null;
                if (Params.TryGetValue(t.Pattern, out valOut))
                {
                    SetParam(t.Pattern, valOut, visited);
                }

            }
            else
            {
                // Params is copied into arrays first, so the nested SetParam calls can write into
                // Params without disturbing the walk over it.
                string[] paramNames = new string[Params.Count];
                object[] paramValues = new object[Params.Count];
                int idx = 0;
                foreach (var kv in Params)
                {
                    paramNames[idx] = kv.Key;
                    paramValues[idx] = kv.Value;
                    idx++;
                }
                for (idx = 0; idx < paramNames.Length; idx++)
                {
                    // The face-weight pattern is unanchored, so besides every weight it also
                    // matches /Face/FaceIndex, /Face/TattooIndex and the eye paths, and those are
                    // re-applied too.
                    if (t.Regex.IsMatch(paramNames[idx]))
                    {
                        SetParam(paramNames[idx], paramValues[idx], visited);
                    }
                }
            }
        }
        // Reached only by top-level calls whose setting has triggers.
        Avatar.receiveShadowsOnNear(AvatarAssembler.showDetailShadow);
    }
    /// <summary>
    /// Goes through every material on every skinned renderer under the current avatar and changes
    /// only those whose shader name is in MaterialTypes. Float values go to SetFloat and Color
    /// values to SetColor; values of any other type are ignored.
    /// </summary>
    void SetMaterialParam(Param param, string path, object val)
    {
        var meshRenderers = Avatar.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        var type = val.GetType();
        foreach (var renderer in meshRenderers)
        {
            foreach (var mat in renderer.materials)
            {
                if (param.MaterialTypes.Contains(mat.shader.name))
                {
                    if (type == typeof(float))
                        mat.SetFloat(param.MaterialParam, (float)val);
                    else if (type == typeof(Color))
                        mat.SetColor(param.MaterialParam, (Color)val);
                }
            }
        }
    }
    /// <summary>
    /// Strips /Face to get the customizer's effector path, e.g. /Face/Brow/mei_nei_shangxia becomes
    /// /Brow/mei_nei_shangxia.
    /// </summary>
    void SetFaceWeight(Param param, string path, float weight)
    {
        Customizer.SetWeight(path.Replace("/Face", string.Empty), weight);
    }
    /// <summary>
    /// index must be within the matching part's PartList, which is indexed without a check. The
    /// same index also picks an entry from a set whose SetType equals AvatarPart.
    /// </summary>
    void SetAvatarIndex(Param param, string path, int index)
    {
        Debug.LogFormat("Idx: {0}", path);
        foreach (var part in this.AvatarPartList.Parts)
        {
            if (part.PartName == param.AvatarPart)
            {
                Avatar.SetAvatarPart(part.PartList[index]);
                break;
            }
        }
        foreach (var set in AvatarPartList.Sets)
        {
            if(set.SetType == param.AvatarPart)
            {
                Debug.Log("index:  " + index);
                // The chosen set is applied when it is in the list, and its entries with no prefab
                // take that part off the avatar.
                if (index < set.SetList.Length)
                {
                    foreach (var pair in set.SetList[index].Parts)
                    {  
                         if(pair.Prefab == null)
                         {
                            Avatar.RemoveAvatarPart(pair.Part);
                         }
                         else
                         {
                            Avatar.SetAvatarPart(pair);
                         }
                        
                    }
                    // Stops at the first set of this type that has the index; a set too short for
                    // it is passed over, and the next set of the same type is tried.
                    break;
                }

            }
        }
    }
    void SetTattooIndex(Param param, string path, int index)
    {
        // The tattoo is drawn only on face materials using the DALRAZO/MHFSkin_G shader. The
        // TATTOO_ON/OFF and TATTOO_BUMP_ON/OFF keywords are switched in pairs so exactly one of
        // each pair is enabled.
        var faceRenderer = Avatar.avatarInfo.GetPartIfExisting("face");
        foreach (var renderer in faceRenderer.renderers)
        {
            foreach (var mat in renderer.materials)
            {

                if (mat.shader.name == "DALRAZO/MHFSkin_G")
                {
                    // An entry with no diffuse texture clears both tattoo textures; its bump
                    // texture is looked at only when a diffuse texture is present.
                    if (TattooList.Tattoos[index].Diffuse == null)
                    {
                        // remove
                        mat.SetTexture("_TattooTex", null);            
                        mat.SetTexture("_TattooBumpTex", null);
                        mat.DisableKeyword("TATTOO_ON");
                        mat.EnableKeyword("TATTOO_OFF");
                    }
                    else
                    {
                        mat.EnableKeyword("TATTOO_ON");
                        mat.DisableKeyword("TATTOO_OFF");
                        mat.SetTexture("_TattooTex", TattooList.Tattoos[index].Diffuse);
                        if (TattooList.Tattoos[index].BumpSpec == null)
                        {
                            mat.SetTexture("_TattooBumpTex", null);
                            mat.DisableKeyword("TATTOO_BUMP_ON");
                            mat.EnableKeyword("TATTOO_BUMP_OFF");
                        }
                        else
                        {
                            mat.SetTexture("_TattooBumpTex", TattooList.Tattoos[index].BumpSpec);
                            mat.EnableKeyword("TATTOO_BUMP_ON");
                            mat.DisableKeyword("TATTOO_BUMP_OFF");
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Only the chosen gender's avatar stays active, and Unknown hides both. The value read back
    /// below is the one SetParam stored just before calling in.
    /// </summary>
    void SetGender(Param param, string path, AvatarGender gender)
    {
        if (gender == AvatarGender.Male)
        {
            FemaleAvatar.gameObject.SetActive(false);
            MaleAvatar.gameObject.SetActive(true);
        }
        else if (gender == AvatarGender.Female)
        {
            FemaleAvatar.gameObject.SetActive(true);
            MaleAvatar.gameObject.SetActive(false);
        }
        else
        {
            FemaleAvatar.gameObject.SetActive(false);
            MaleAvatar.gameObject.SetActive(false);
        }
        object g = GetParam("/Gender");
        // Every other path is dropped, so changing gender discards the current face, colours and
        // parts. For Male or Female the defaults are then rebuilt on the newly selected customizer
        // and avatar.
        Params.Clear();
        Params["/Gender"] = g;
        if (gender != AvatarGender.Unknown)
            SetupDefaultValues(false);
    }
    /// <summary>
    /// Returns null for a path that has not been set, and stores nothing.
    /// </summary>
    public object GetParam(string path)
    {
        object val;
        if (Params.TryGetValue(path, out val))
            return val;
        return null;
    }
    /// <summary>
    /// Unlike the one-argument form, a miss stores def in Params, so that default is then saved to
    /// XML along with the rest.
    /// </summary>
    public object GetParam(string path, object def)
    {
        object val;
        if (!Params.TryGetValue(path, out val))
        {
            Params[path] = def;
            return def;
        }
        return val;
    }
    /// <summary>
    /// A full reset also forgets the current file and sets /Gender to Unknown, which hides both
    /// avatars. A partial reset keeps the gender and writes the defaults over the current values.
    /// </summary>
    public void ResetParams(bool fullReset)
    {
        if (fullReset)
            this.currentParamFile = null;
        SetupDefaultValues(fullReset);
    }
    public void ResetParams()
    {
        this.ResetParams(false);
    }
    /// <summary>
    /// Every path read here must be in Params, since a missing one returns null and ToString on it
    /// throws.
    /// </summary>
    public string getUploadUrlData()
    {
        string urlData = string.Empty;
        bool isMale = false;

        if ((AvatarGender)GetParam("/Gender") == AvatarGender.Male)
        {
            // Male is sent as 0; Female and Unknown are both sent as 1.
            urlData += "gender=0";
            isMale = true;
        }
        else
        {
            urlData += "gender=1";
        }

        // Indices are stored from 0 and sent from 1, so FaceIndex 0 gives face_id=1.
        urlData += "&face_id=" + (int.Parse(GetParam("/Face/FaceIndex").ToString()) + 1).ToString();
        urlData += "&hair_id=" + (int.Parse(GetParam("/Hair/HairIndex").ToString()) + 1).ToString();
        urlData += "&underclothes_id=1";
        // Melanin is scaled by 100 and truncated, so 0.375 gives 37; eyeball size below is scaled
        // by 50, so the default 1 gives 50.
        urlData += "&skin_color=" + ((int)(float.Parse(GetParam("/Skin/Melanin").ToString()) * 100)).ToString();
        urlData += "&hair_color=" + ColorStringUtil.ColorToDecString((Color)GetParam("/Hair/HairColor"));
        urlData += "&inner_color=" + ColorStringUtil.ColorToDecString((Color)GetParam("/Underwear/UnderwearColor"));
        urlData += "&eye_ball=" + ((int)(float.Parse(GetParam("/Face/Eye/EyeballSize").ToString()) * 50)).ToString();
        urlData += "&eye_color=" + ColorStringUtil.ColorToDecString((Color)GetParam("/Face/Eye/EyeColor"));

        // The tattoo index is offset by 19000, plus 10000 when the gender is not Male: index 3
        // gives 19003 for a male and 29003 otherwise.
        int faceTattooIndex = int.Parse(GetParam("/Face/TattooIndex").ToString());
        faceTattooIndex += 19000;
        if (!isMale)
        {
            faceTattooIndex += 10000;
        }
        urlData += "&face_tattoo_index=" + faceTattooIndex.ToString();

        urlData += "&face_tattoo_color=" + ColorStringUtil.ColorToDecString((Color)GetParam("/Face/Eye/EyeColor"));
        // 46 is the count of values that follow. Each is written as |value, and a final | closes
        // the list, giving 46|v1|...|v46|.
        urlData += "&facial_info_new=46";
        // Each value is multiplied by 1000 and the int cast truncates toward zero: 0.2346 gives
        // 234 and -0.0017 gives -1.
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_nei_shangxia").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_nei_zuoyou").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_nei_qianhou").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_nei_jiaodu").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_wai_shangxia").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_wai_zuoyou").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_wai_qianhou").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Brow/mei_wai_jiaodu").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_shang_shangxia").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_shang_jiaodu").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_xia_shangxia").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_xia_jiaodu").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_pi_zy").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_jj").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_jd").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_nei_zy").ToString()) * 1000)).ToString();       
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Eye/yan_wai_zy").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_yi_zy").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_yi_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_yi_qh").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_yi_jd").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_j_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_j_qh").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_j_jd").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_l_qh").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_l_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_l_zy").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_l_jd").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Nose/bi_qh").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_qh").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_sc_h").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_xc_h").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_k").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_j").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_sc").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Mouth/zui_xc").ToString()) * 1000)).ToString();

        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/e_qh").ToString()) * 1000)).ToString();            
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/xiaba_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/xiaba_qh").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/xiaba_jd").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/quangu_dx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/quangu_sx").ToString()) * 1000)).ToString();
        urlData += "|" + ((int)(float.Parse(GetParam("/Face/Other/lianjia").ToString()) * 1000)).ToString();


        urlData += "|";

        return WWW.EscapeURL(urlData);
    }
    /// <summary>
    /// The argument is XML text, not a file path: it goes to LoadXml, and RandomizeParams passes
    /// contents it has already read. XmlResolver is null so no external DTD or entity is fetched.
    /// </summary>
    public void LoadFromResourcesFile(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(path);
        LoadFromXML(doc);
    }
    /// <summary>
    /// Replaces the look with a random preset for the current gender and face, then restores the
    /// hair index and melanin read beforehand, so those two survive the preset.
    /// </summary>
    public void RandomizeParams()
    {
        // Only Female gives 1; Male and Unknown both give 0.
        string genderStr = "0";
        if ((AvatarGender)GetParam("/Gender") == AvatarGender.Female)
            genderStr = "1";

        // The int Random.Range overload excludes its upper bound, so presetIndex is 0..9 and the
        // "> 9" branch is never taken.
        int presetIndex = UnityEngine.Random.Range(0, 10);
        string presetNumber = string.Empty;
        if (presetIndex > 9)
            presetNumber = presetIndex.ToString();
        else
            presetNumber = "0" + presetIndex.ToString();


        string faceIndex  = GetParam("/Face/FaceIndex").ToString();
        string hairIndex = GetParam("/Hair/HairIndex").ToString();
        string skin = GetParam("/Skin/Melanin").ToString();
        string xmlfile = string.Empty;
        string fileName = "preSetChar";
            // Example: a female with FaceIndex 3 and preset 7 loads preSetChar1307; a male with
            // FaceIndex 12 and preset 0 loads preSetChar01200.
            fileName += genderStr + faceIndex + presetNumber;

        // On iPhone the text is read from xxml/<name>.xml, appended to Application.dataPath less
        // its last four characters; elsewhere it comes from a Resources asset of that name.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            string newPath = Application.dataPath;
            newPath = newPath.Substring(0, newPath.Length - 4) + "xxml/" + fileName + ".xml";
            xmlfile = File.ReadAllText(newPath);
        }
        else
            xmlfile = Resources.Load(fileName).ToString();

        // Loading may set /Gender and so clear Params. The hair and skin strings saved above are
        // parsed back to int and float and set afterwards; the hair index then fires its trigger
        // and re-applies the hair colour.
        LoadFromResourcesFile(xmlfile);
        SetParam("/Hair/HairIndex", int.Parse(hairIndex));
        SetParam("/Skin/Melanin", float.Parse(skin));
    }
    /// <summary>
    /// Writes one Param element per path, holding the ToString text of its value, so enum values
    /// appear by name and colours in Unity's RGBA(...) form. Element order does not matter on load,
    /// since LoadFromXML reads /Gender first.
    /// </summary>
    XmlDocument SaveToXML()
    {
        XmlDocument doc = new XmlDocument();
        XmlElement characterElement = doc.CreateElement("Character");
        doc.AppendChild(characterElement);

        XmlElement paramElement = doc.CreateElement("Parameters");
        characterElement.AppendChild(paramElement);
        foreach (var p in Params)
        {
            XmlElement ele = doc.CreateElement("Param");
            ele.SetAttribute("name", p.Key);
            ele.SetAttribute("value", p.Value.ToString());
            paramElement.AppendChild(ele);
        }
        return doc;
    }
    public void SaveToFile(string path)
    {
        var doc = SaveToXML();
        doc.Save(path);
        currentParamFile = path;
        Debug.Log(doc.OuterXml);
    }
    /// <summary>
    /// Writes a fixed character0.chrxml under persistentDataPath, then re-applies the same document
    /// without changing currentParamFile.
    /// </summary>
    public void TmpSaveParams()
    {
        var doc = SaveToXML();
        doc.Save(Application.persistentDataPath + "/character0.chrxml");
        Debug.Log(Application.persistentDataPath + "/character0.chrxml");
        LoadFromXML(doc);
    }
    public void LoadFromFile(string path)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(path);
        currentParamFile = path;
        LoadFromXML(doc);
    }
    /// <summary>
    /// /Gender is applied first because setting a known gender clears Params and rebuilds the
    /// defaults; the other values are then laid over those defaults. A gender value other than Male
    /// or Female leaves the current gender in place.
    /// </summary>
    void LoadFromXML(XmlDocument doc)
    {
        XmlNode genderNode = doc.DocumentElement.SelectSingleNode("//Parameters/Param[@name='/Gender']");
        // The document must contain a /Gender Param, since genderNode is used without a null
        // check.
        if (genderNode.Attributes["name"].Value == "/Gender")
        {
            var gen = genderNode.Attributes["value"].Value;
            if (gen == AvatarGender.Male.ToString())
            {
                SetParam("/Gender", AvatarGender.Male);
            }
            else if (gen == AvatarGender.Female.ToString())
            {
                SetParam("/Gender", AvatarGender.Female);
            }   
        }
        XmlNodeList nodes = doc.DocumentElement.SelectNodes("//Parameters/Param[@name!='/Gender']");
        foreach (var node in nodes)
        {
            XmlElement element = node as XmlElement;
            string paramName = element.Attributes["name"].Value;
            string valStr = element.Attributes["value"].Value;

            // Uses the same first-match rule as SetParam, so the setting found here is the one
            // SetParam will apply.
            var par = paramSettings.Find((Param p) =>
            {
                if (p.Regex != null)
                    return p.Regex.IsMatch(paramName);
                else
                    return p.Pattern == paramName;
            });

            // Each value is applied as soon as it is parsed, so triggers fire per element. Value
            // types other than int, float, string and Color are skipped.
            if (par.ValueType == typeof(int))
                this.SetParam(paramName, int.Parse(valStr));
            else if (par.ValueType == typeof(float))
                this.SetParam(paramName, float.Parse(valStr));
            else if (par.ValueType == typeof(string))
                this.SetParam(paramName, valStr);
            else if (par.ValueType == typeof(Color))
            {
                // Strips the RGBA( prefix and the closing parenthesis, then splits on commas and
                // spaces: RGBA(0.500, 0.500, 0.500, 1.000) gives four floats.
                string[] vals = valStr.Substring(5, valStr.Length - 6).Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                this.SetParam(paramName, new Color(float.Parse(vals[0]), float.Parse(vals[1]), float.Parse(vals[2]), float.Parse(vals[3])));
            }
        }
    }
    /// <summary>
    /// List order decides matching: the exact /Face paths come before the /Face/[0-9a-zA-Z_]+
    /// face-weight pattern, which would otherwise claim them.
    /// </summary>
    void SetupParams()
    {
        paramSettings.Add(Param.NewGender("/Gender", AvatarGender.Female));
        paramSettings.Add(Param.NewMaterialParam("/Skin/Melanin", 0f, "_Melanin", "DALRAZO/MHFSkin_G"));
        paramSettings.Add(Param.NewAvatarIndex("/ArmorSetIndex", 0, "wholebody"));
        paramSettings.Add(Param.NewTattooIndex("/Face/TattooIndex", 0));
        paramSettings.Add(Param.NewMaterialParam("/Face/Eye/EyeColor", new Color(0.5f, 0.5f, 0.5f, 1f), "_IrisColor", "DALRAZO/MHFEye_G"));
        // EyeballSize is applied to materials of two eye shaders.
        paramSettings.Add(Param.NewMaterialParam("/Face/Eye/EyeballSize", 1f, "_EyeSize", "DALRAZO/MHFEye_G", "DALRAZO/MHFEyeGlint_G"));
        paramSettings.Add(Param.NewAvatarIndex("/Face/FaceIndex", 0, "face"));
        paramSettings.Add(Param.NewFaceWeight(@"/Face/[0-9a-zA-Z_]+", 0f));
        paramSettings.Add(Param.NewAvatarIndex("/Hair/HairIndex", 0, "hair"));
        paramSettings.Add(Param.NewMaterialParam("/Hair/HairColor", new Color(0.2527f, 0.2527f, 0.2527f, 1f), "_MainColor", "DALRAZO/DALRAZOHair_G"));             
        paramSettings.Add(Param.NewAvatarIndex("/Underwear/UnderwearIndex", 0, "inner"));
        paramSettings.Add(Param.NewMaterialParam("/Underwear/UnderwearColor", new Color(1, 1, 1), "_DirtColor", "DALRAZO/MHFIllum_G"));
        paramSettings.Add(Param.NewName("/Name", string.Empty));
    }
    /// <summary>
    /// Looks up both the source and the targets by exact Pattern text, not by regex matching, so a
    /// pattern like /Face/[0-9a-zA-Z_]+ is named by its own text. A missing source logs and adds
    /// nothing; a missing target logs and stops, keeping the targets added before it.
    /// </summary>
    void AddTrigger(string trigger, params string[] triggered)
    {
        Param triggerPar = null;
        foreach (var par in paramSettings)
        {
            if (par.Pattern == trigger)
            {
                triggerPar = par;
                break;
            }
        }
        if (triggerPar == null)
        {
            Debug.LogErrorFormat("Param settings not found: {0}", trigger);
            return;
        }
        if (triggerPar.TriggerList == null)
            triggerPar.TriggerList = new HashSet<Param>();
        foreach (var tri in triggered)
        {
            Param triggeredPar = paramSettings.Find((Param par) =>
            {
                return par.Pattern == tri;
            });
            if (triggeredPar == null)
            {
                Debug.LogErrorFormat("Trigger target not found: {0}", tri);
                return;
            }
            triggerPar.TriggerList.Add(triggeredPar);
        }
    }
    /// <summary>
    /// Each part swap re-applies the values that live on that part's materials or face rig. The
    /// face index triggers the face weights, eye values, melanin and tattoo; the hair index
    /// triggers the hair colour; the underwear index triggers the underwear colour and melanin.
    /// </summary>
    void SetupTriggers()
    {
        AddTrigger("/Face/FaceIndex", @"/Face/[0-9a-zA-Z_]+", "/Face/Eye/EyeColor", "/Face/Eye/EyeballSize", "/Skin/Melanin", "/Face/TattooIndex");
        AddTrigger("/Hair/HairIndex", "/Hair/HairColor");
        AddTrigger("/Underwear/UnderwearIndex", "/Underwear/UnderwearColor", "/Skin/Melanin");
    }
    /// <summary>
    /// Walks the effector tree depth-first, building each path from the names of its group
    /// ancestors, so a leaf x inside group g under the root gives /Face/g/x. Only leaf controllers
    /// with adjustable weight become parameters; groups are only descended into.
    /// </summary>
    void AddDefaultFaceWeights(FaceCustomizer.Effector eff, string path)
    {
        foreach (var e in eff.SubEffectors)
        {
            // An empty controller slot has no name and no weight.
            if (e.EffectorAsset == null)
                continue;
            string pnew = path + "/" + e.EffectorAsset.Name;
            if (e.LeafController && e.WeightAdjustable)
                SetParam(pnew, e.Weight);
            if (e.Type == FaceCustomizer.EffectorType.Group)
                AddDefaultFaceWeights(e, pnew);
        }
    }
    /// <summary>
    /// Sets every default through SetParam so the model shows them. The face weights are the FXL
    /// profile's default weights, restored on the customizer's effectors first.
    /// </summary>
    void SetupDefaultValues(bool setupGender)
    {
        if (setupGender)
            SetParam("/Gender", AvatarGender.Unknown);

        // The customizer here follows the current gender, so after SetGender it is the newly
        // selected one.
        Customizer.Initialize();
        Customizer.RootEffector.ResetWeight();
        AddDefaultFaceWeights(Customizer.RootEffector, "/Face");

        // Outside Initialize each of these calls fires its triggers, so the FaceIndex line
        // re-applies the face values set just before it.
        SetParam("/Skin/Melanin", 0f);
        SetParam("/Face/FaceIndex", 0);
        SetParam("/Face/Eye/EyeballSize", 1f);
        SetParam("/Face/Eye/EyeColor", new Color(0.5f, 0.5f, 0.5f, 1f));
        SetParam("/Face/TattooIndex", 0);
        SetParam("/Hair/HairIndex", 0);
        SetParam("/Hair/HairColor", new Color(0.2527f, 0.2527f, 0.2527f, 1f));
        SetParam("/ArmorSetIndex", 0);
        SetParam("/Underwear/UnderwearIndex", 0);
        SetParam("/Underwear/UnderwearColor", new Color(1, 1, 1, 1));
        SetParam("/Name", string.Empty);
    }
    /// <summary>
    /// Runs only once. FemaleCustomizer is initialized first because /Gender starts as Unknown,
    /// which the properties resolve to the female objects. Triggers are registered last, after
    /// every default is set.
    /// </summary>
    public void Initialize()
    {
        if (initialized)
            return;
        initializing = true;
        FemaleCustomizer.Initialize();
        SetupParams();
        SetupDefaultValues(true);
        SetupTriggers();
        initializing = false;
        initialized = true;
    }
    /// <summary>
    /// Returns at once if a property getter has already run Initialize.
    /// </summary>
    void Start()
    {
        Initialize();
    }
    void Update()
    {
        getUploadUrlData();
    }
}
