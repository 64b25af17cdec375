/*
 * Static helpers plus a channel for named calls. GeneralCalls turns image files into sprites,
 * picks random elements, changes objects and buttons only when their state differs, and reads JSON
 * or list entries with fallbacks. MainCallManager keeps the last-awakened instance in Instance and
 * passes each CallValues to every subscriber of the static OnCallMethod event. MessageValues holds
 * arguments as typed lists and converts them to parallel type/value string arrays, which
 * ListsToValue reads back.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

namespace My_General
{
	/// <summary>
	/// Payload routed through MainCallManager: ID names the call and values carries its arguments,
	/// starting empty so callers can add to it directly.
	/// </summary>
	[Serializable]
	public class CallValues
	{
	    public string ID;
        public MessageValues values=new MessageValues();
		

	}

	/// <summary>
	/// Derives from MonoBehaviour, which lets DestroyItem call Destroy unqualified.
	/// </summary>
	public class GeneralCalls : MonoBehaviour {

        /// <summary>
        /// Returns null when the file is absent; otherwise decodes the bytes into a texture and
        /// wraps all of it in a sprite pivoted at the bottom-left corner.
        /// </summary>
        public static Sprite ReturnImage(string path)
        {
            if (!System.IO.File.Exists(path))
                return null;

		    byte[] imageBytes = System.IO.File.ReadAllBytes (path);  
		
            // LoadImage replaces the 2x2 size with the decoded image's size, so the Rect built
            // next covers the full picture, e.g. 256x128.
            Texture2D myTexture = new Texture2D(2, 2);

            myTexture.LoadImage (imageBytes);  
            Sprite MySprite = Sprite.Create(myTexture, new Rect(0.0f, 0.0f, myTexture.width, myTexture.height), new Vector2(0, 0));

           return MySprite;

        }
        public static Sprite ReturnImage(byte[] ImageBytes)
        {
   

            Texture2D myTexture = new Texture2D(2, 2);

            myTexture.LoadImage(ImageBytes);
            Sprite MySprite = Sprite.Create(myTexture, new Rect(0.0f, 0.0f, myTexture.width, myTexture.height), new Vector2(0, 0));

            return MySprite;


        }
        /// <summary>
        /// Returns null for a missing path, so callers can keep the bytes and pass them to the byte
        /// overload of ReturnImage.
        /// </summary>
        public static byte[] ReturnImageBytes(string path)
        {
            if (!System.IO.File.Exists(path))
                return null;

            byte[] imageBytes = System.IO.File.ReadAllBytes(path);


            return imageBytes;
        }
        /// <summary>
        /// Calls SetBool only when the animator declares a parameter with that name and its current
        /// value differs; unknown names are ignored. The loop stops at the first name match.
        /// </summary>
        public static void SetAnimBool(Animator animator, string variable, bool newValue)
        {


            foreach (AnimatorControllerParameter param in animator.parameters)
            {
                if (param.name == variable)
                {

                    if (animator.GetBool(variable) != newValue)
                    {
            
                       animator.SetBool( variable, newValue);
                    }
                    break;

                }
            }      
        }
        /// <summary>
        /// Returns null when empty. Otherwise it uses the int RandomNum, whose upper bound is
        /// exclusive, so a 3-element list yields index 0, 1 or 2. The array and Transform overloads
        /// below work the same way.
        /// </summary>
        public static GameObject RandomFromList(List<GameObject> list)
        {
            if (list.Count == 0)
                return null;
            int SEL = RandomNum(0, list.Count);
            return list[SEL];
        }
        public static GameObject RandomFromArray(GameObject[] Array)
        {
            if (Array.Length == 0)
                return null;
            int SEL = RandomNum(0, Array.Length);
            return Array[SEL];
        }

        public static Transform RandomFromList(List<Transform> list)
        {
            if (list.Count == 0)
                return null;
            int SEL = RandomNum(0, list.Count);
            return list[SEL];
        }
        public static Transform RandomFromArray(Transform[] Array)
        {
            if (Array.Length == 0)
                return null;
            int SEL = RandomNum(0, Array.Length);
            return Array[SEL];
        }
        /// <summary>
        /// The long tick count is cast to int, which keeps only its low 32 bits. Every random
        /// helper here draws from this shared Unity generator.
        /// </summary>
        public static void RandomSeed()
        {
            UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
        }

        /// <summary>
        /// The int overload excludes max, while the float overload includes it.
        /// </summary>
        public static int RandomNum(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);

        }
        public static float RandomNum(float min, float max)
        {
            return UnityEngine.Random.Range( min,  max);

        }

        /// <summary>
        /// Returns null when no active object has the tag, because RandomFromArray returns null for
        /// an empty array.
        /// </summary>
        public static GameObject FindRandomObjectWithTag(string tag)
        {
            GameObject obj = null;

            GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);

            obj = RandomFromArray(objs);
                

            return obj;
        }
    public static Transform FindRandomTransformWithTag(string tag)
    {
        Transform obj = null;

        GameObject[] objs = GameObject.FindGameObjectsWithTag(tag);

       GameObject obj2 = RandomFromArray(objs);
        if(obj2!=null)
            obj = obj2.transform;

        return obj;
    }

    /// <summary>
    /// Returns 0 when either transform is missing, so 0 does not tell a missing object from two
    /// objects at the same position.
    /// </summary>
    public static float RetDistance( Transform obj1, Transform obj2)
    {

        if (obj1 == null ||  obj2 == null)
            return 0;

        return Vector3.Distance(obj1.position, obj2.position);
    }

        /// <summary>
        /// Unity's Destroy takes effect after the current Update loop, so the object stays present
        /// for the rest of this frame.
        /// </summary>
        public static void DestroyItem(GameObject obj)
        {

            if (obj == null)
                return;

            Destroy (obj);

        }

        /// <summary>
        /// activeSelf reads the object's own flag, not whether a parent is inactive; SetActive runs
        /// only on a change, as in ActivateItem.
        /// </summary>
        public static void DeactivateItem(GameObject obj)
        {

            if (obj == null)
                return;
            if (obj.activeSelf)
            obj.SetActive(false);

        }

        public static void ActivateItem(GameObject obj)
        {

            if (obj == null)
                return;
            if (!obj.activeSelf)
                obj.SetActive(true);

        }

        /// <summary>
        /// Returns without effect for a null holder or one without a Button.
        /// </summary>
        public static void ChangeButtonInteractable(GameObject buttonHolder, bool newValue)
        {

            if (buttonHolder == null)
                return;

            if (!buttonHolder.GetComponent<UnityEngine.UI.Button>())
                return;

            // The field is compared, not IsInteractable, which also reflects parent CanvasGroups.
            if( buttonHolder.GetComponent<UnityEngine.UI.Button>().interactable!=newValue)
            buttonHolder.GetComponent<UnityEngine.UI.Button>().interactable = newValue;  

        }
        /// <summary>
        /// Each Euler component takes the shortest arc, with t clamped to 0..1: x from 350 to 10 at
        /// t=0.5 gives 360, which is 0 degrees, not 180.
        /// </summary>
        public static Vector3 AngleLerp(Vector3 StartAngle, Vector3 FinishAngle, float t)
        {
            float xLerp = Mathf.LerpAngle(StartAngle.x, FinishAngle.x, t);
            float yLerp = Mathf.LerpAngle(StartAngle.y, FinishAngle.y, t);
            float zLerp = Mathf.LerpAngle(StartAngle.z, FinishAngle.z, t);
            Vector3 Lerped = new Vector3(xLerp, yLerp, zLerp);
            return Lerped;
        }
        /// <summary>
        /// Returns defaultValue only when the node's text is empty; any other text is returned
        /// unchanged.
        /// </summary>
        public static string RetJsonValue(JSONNode myJSON, string valueName, string defaultValue = "")
        {
            if (myJSON[valueName].Value != string.Empty)
            {
                return myJSON[valueName].Value;
            }
            return defaultValue;
        }


        /// <summary>
        /// Parses with the current culture; text that is empty or does not parse gives
        /// defaultValue, e.g. "abc" gives 0.
        /// </summary>
        public static float RetJsonValue(JSONNode myJSON, string valueName,  float defaultValue = 0)
        {
            if(float.TryParse(myJSON[valueName].Value, out float retVal))
            {
                return retVal;
            }
            return defaultValue;
        }

        /// <summary>
        /// "7" gives 7, but "7.5" fails int.TryParse and returns defaultValue.
        /// </summary>
        public static int RetJsonValue(JSONNode myJSON, string valueName,  int defaultValue = 0)
        {
            if (int.TryParse(myJSON[valueName].Value, out int retVal))
            {
                return retVal;
            }
            return defaultValue;
        }

        /// <summary>
        /// Only the upper bound is checked. A place at or past Count, e.g. 3 on a 3-element list,
        /// returns defaultValue, while a negative place throws when indexing. The overloads below
        /// follow the same rule.
        /// </summary>
        public static int RetListsValues(List<int> List, int place, int defaultValue = 0)
        {

            if (List.Count > place)
                return List[place];

            return defaultValue;
        }


        public static float RetListsValues(List<float> List, int place, float defaultValue = 0)
        {

            if (List.Count > place)
                return List[place];

            return defaultValue;
        }


        public static string RetListsValues(List<string> List, int place, string defaultValue = "")
        {

            if (List.Count > place)
                return List[place];

            return defaultValue;
        }


        public static bool RetListsValues(List<bool> List, int place, bool defaultValue = false)
        {

            if (List.Count > place)
                return List[place];

            return defaultValue;
        }


        public static GameObject RetListsValues(List<GameObject> List, int place, GameObject defaultValue = null)
        {

            if (List.Count > place)
                return List[place];
            return defaultValue;
        }



    }
    /// <summary>
    /// Awake stores this component in the static Instance, so the last one awakened wins and
    /// Instance is null until an Awake has run.
    /// </summary>
    public class MainCallManager : MonoBehaviour
    {
      
        public delegate void CallMethod(CallValues values);
        public bool Debuging = false;
        /// <summary>
        /// Static, so subscriptions outlive any one manager instance; handlers run in the order
        /// they subscribed.
        /// </summary>
        public static event CallMethod OnCallMethod;

        public static MainCallManager Instance;
        private void Awake()
        {

            Instance = this;
        }

        /// <summary>
        /// Logs the ID only in the editor with Debuging on; when nothing has subscribed, the call
        /// is dropped.
        /// </summary>
        public void CallTheMethod(CallValues values)
        {
            if (Application.isEditor && Debuging)
            Debug.Log(values.ID);
            if (OnCallMethod!=null)
            OnCallMethod(values);

        }
    }
    
    /// <summary>
    /// Arguments are grouped by type, not by position, so the interleaving of mixed arguments is
    /// lost.
    /// </summary>
    [Serializable]
    public class MessageValues
    {
        public  List<string> Strings = new  List<string>();
        public  List<int> Integers = new  List<int>();
        public  List<bool> Booleans = new  List<bool>();
        public  List<float> Floats = new  List<float>();
        public  List<double> Doubles= new List<double>();
        public  List<Vector3> Vector3s = new  List<Vector3>();
        public  List<Quaternion> Quaternions = new List<Quaternion>();
        public  List<Rect> Rects = new List<Rect>();

		/// <summary>
		/// E.g. ("door", 3, true) adds one entry each to Strings, Integers and Booleans. A null
		/// argument throws when GetType is called on it.
		/// </summary>
		public static MessageValues RetMessageValues(params object[] parameters)
        {
            MessageValues value = new MessageValues();
            for (int x = 0; x < parameters.Length; x++)
            {
                

                // Matches on the lowercased full type name, e.g. System.Int32 hits "int" and float
                // is System.Single. The first match wins; unmatched types and vectors other than
                // Vector3 are dropped, and other integer types are converted to int.
                if (parameters[x].GetType().ToString().ToLower().Contains("string"))
                {
                    value.Strings.Add((string)parameters[x]);
                }
                else if (parameters[x].GetType().ToString().ToLower().Contains("vector"))
                {
                    if (parameters[x] is Vector3)
                        value.Vector3s.Add((Vector3)parameters[x]);
                }
                else if (parameters[x].GetType().ToString().ToLower().Contains("int"))
                {
                    value.Integers.Add(Convert.ToInt32(parameters[x]));
                }
                else if (parameters[x].GetType().ToString().ToLower().Contains("single"))
                {
                    value.Floats.Add((float)parameters[x]);
                }
                else if (parameters[x].GetType().ToString().ToLower().Contains("double"))
                {
                    value.Doubles.Add((double)parameters[x]);
                }
                else if (parameters[x].GetType().ToString().ToLower().Contains("rect"))
                {
                    value.Rects.Add((Rect)parameters[x]);
                }
                else if (parameters[x].GetType().ToString().ToLower().Contains("bool"))
                {
                    value.Booleans.Add((bool)parameters[x]);
                }
            }

            return value;
        }
       /// <summary>
       /// Fills the arrays in a fixed type order (strings, integers, booleans, floats, doubles,
       /// vector3s, rects), so Types[i] names the kind of Values[i]. Components are joined with
       /// '|', e.g. (1,2,3) becomes "1|2|3".
       /// </summary>
       public static void ValuesToLists(MessageValues values,out string[] Types,out string[] Values)
        {
            List<string> Values1 =new List<string>();
            List<string> Types1 = new List<string>();

            for( int x=0;x< values.Strings.Count;x++)
            {
                Values1.Add(values.Strings[x]);
                Types1.Add("string");
            }
            for (int x = 0; x < values.Integers.Count; x++)
            {
                Values1.Add(values.Integers[x].ToString());
                Types1.Add("integer");
            }
            for (int x = 0; x < values.Booleans.Count; x++)
            {
                if(values.Booleans[x])
                Values1.Add("true");
                else
                    Values1.Add("false");

                Types1.Add("boolean");
            }
            for (int x = 0; x < values.Floats.Count; x++)
            {
                // Numbers are formatted in the current culture, and ListsToValue parses them the
                // same way, so both ends need the same culture.
                Values1.Add(values.Floats[x].ToString());
                Types1.Add("float");
            }

            for (int x = 0; x < values.Doubles.Count; x++)
            {
                Values1.Add(values.Doubles[x].ToString());
                Types1.Add("double");
            }
            for (int x = 0; x < values.Vector3s.Count; x++)
            {
                Values1.Add(values.Vector3s[x].x.ToString()+"|"+ values.Vector3s[x].y.ToString() + "|"+ values.Vector3s[x].z.ToString());
               
                Types1.Add("vector3");
            }
            for (int x = 0; x < values.Rects.Count; x++)
            {
              
                Values1.Add(values.Rects[x].x.ToString() + "|" + values.Rects[x].y.ToString() + "|" + values.Rects[x].width.ToString() + "|" + values.Rects[x].height.ToString());
                Types1.Add("rect");
            }




            Values = Values1.ToArray();
            Types = Types1.ToArray();
        }
        /// <summary>
        /// Reads Values at the same index as Types, so Values needs at least as many entries.
        /// Unknown type tags are skipped, and malformed numbers throw from Parse.
        /// </summary>
        public static MessageValues ListsToValue(string[] Types, string[] Values)
        {
            MessageValues mValues = new MessageValues();

            for(int x=0; x< Types.Length;x++)
            {
                if(Types[x]=="string")
                {
                    mValues.Strings.Add(Values[x]);
                }
                else if (Types[x] == "integer")
                {
                    mValues.Integers.Add(int.Parse(Values[x]));
                }
                else if (Types[x] == "boolean")
                {
                    // Any text containing "true" in any case counts as true, e.g. "TRUE" or
                    // "untrue".
                    if (Values[x].ToLower().Contains("true"))
                        mValues.Booleans.Add(true);
                    else
                        mValues.Booleans.Add(false);
                }
                else if (Types[x] == "float")
                {
                    mValues.Floats.Add(float.Parse(Values[x]));
                }
                else if (Types[x] == "double")
                {

                    mValues.Doubles.Add(double.Parse(Values[x]));
                }
                else if (Types[x] == "vector3")
                {
                    Vector3 xyz = new Vector3();
                    string[] xyzs = Values[x].Split('|');
                    // With fewer than three parts a zero vector is still added, which keeps one
                    // entry per tag; parts after the third are ignored.
                    if (xyzs.Length > 2)
                    {
                        xyz.x = float.Parse(xyzs[0]);
                        xyz.y = float.Parse(xyzs[1]);
                        xyz.z = float.Parse(xyzs[2]);
                    }
                    mValues.Vector3s.Add(xyz);

                }
                else if (Types[x] == "rect")
                {
                    Rect xywh = new Rect();
                    string[] xywhs = Values[x].Split('|');
                    // Same rule with four parts; a shorter string adds an all-zero Rect.
                    if (xywhs.Length > 3)
                    {
                        xywh.x = float.Parse(xywhs[0]);
                        xywh.y = float.Parse(xywhs[1]);
                        xywh.width = float.Parse(xywhs[2]);
                        xywh.height = float.Parse(xywhs[3]);


                    }

                    mValues.Rects.Add(xywh);

                }
            }
            return mValues;
        }

    }
}
