using UnityEngine; //For the DrawerAttribute
using UnityEngine.Playables;

namespace ParadoxNotion.Design
{

    ///<summary>SpoofAOT attribute forces the AOT compiler on iOS to include a specific function's native implementation</summary>
    ///https://blogs.unity3d.com/2014/12/23/ilcpp-internals-il2cpp-optimizations/
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Interface | System.AttributeTargets.Delegate)]
    public class SpoofAOTAttribute : System.Attribute {}

    //Prevents the class (Type for tasks) from being listed when user searches for it
	[System.AttributeUsage(System.AttributeTargets.Class)]
	public class DoNotListAttribute : System.Attribute {}

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ProtectedSingletonAttribute : System.Attribute {}

    ///<summary>Controls the execution priority for systems</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ExecutionPriorityAttribute : System.Attribute
    {
        public readonly int priority;
        ///<summary>Controls the execution priority for systems</summary>
        public ExecutionPriorityAttribute(int priority) {
            this.priority = priority;
        }
    }

    ///<summary>Determines whether a system type should be exposed as definition to all other types. True by default</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ExposeAsDefinitionAttribute : System.Attribute{}

    ///<summary>Determines whether FSM & DialogBranching graphs should expose the field (when serializable) </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ExposeFieldAttribute : System.Attribute{}


    ///<summary>Defines the Name for the monoBehaviour</summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
	public class NameAttribute : System.Attribute {
		
		public readonly string name;
        public readonly int priority;
        
        ///<summary>Defines the Name for the monoBehaviour</summary>
        public NameAttribute(string name, int priority = 0){
			this.name = name;
            this.priority = priority;
		}
	}

    /// <summary>Defines the category the field/method/class belong to.</summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public class CategoryAttribute : System.Attribute
    {

        public readonly string category;
        public CategoryAttribute(string category) {
            this.category = category;
        }
    }

    /// <summary>Defines the description for the field/method/class.</summary>
    [System.AttributeUsage(System.AttributeTargets.All)]
    public class DescriptionAttribute : System.Attribute
    {
        public readonly string description;
        public DescriptionAttribute(string description) {
            this.description = description;
        }
    }


    /// <summary>Defines the color for the class node title</summary>
    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ColorAttribute : System.Attribute
    {
        /// <summary>
        /// Stored as given; no format is checked here.
        /// </summary>
        public readonly string hexColor;

        /// <summary>Defines the color for the class node title</summary>
        public ColorAttribute(string hexColor) {
            this.hexColor = hexColor;
        }
    }





    ///----------------------------------------------------------------------------------------------

    /// <summary>Base abstract class for drawer attributes</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
	public abstract class DrawerAttribute : System.Attribute
    {
		///This is required on inherited custom classes
		protected DrawerAttribute() {}
        /// <summary>
        /// Drawers without an override sort after all others. Lower values are drawn first, which
        /// ShowIf (0), RequiredField (1) and Callback (2) rely on.
        /// </summary>
        public virtual int priority { get { return int.MaxValue; } }
	}

    /// <summary>Draw this field only if some other serialized field satisfies a condition</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ShowIfAttribute : DrawerAttribute
    {
        /// <summary>
        /// Stored as a string, so it does not follow a rename of that field.
        /// </summary>
        public readonly string fieldName;
        public readonly int checkValue;

        /// <summary>Draw this field only if some other serialized field satisfies a condition</summary>
        public ShowIfAttribute(string fieldName, int checkValue) {
            this.fieldName = fieldName;
            this.checkValue = checkValue;
        }
        //Priority has to be big enough so that ShowIf will render before other attributes are attempted to be rendered
        public override int priority { get { return 0; } }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class RequiredFieldAttribute : DrawerAttribute
    {
        ///<summary>Marks a reference field as required providing a red GUI.Box, otherwise is optional</summary>
        public RequiredFieldAttribute() {}
        public override int priority { get { return 1; } }
    }

	/// <summary>Create an incremental callback when OnValueChanged is called</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class CallbackAttribute : DrawerAttribute
    {
		/// <summary>
		/// Stored as a string, so it does not follow a rename of the method.
		/// </summary>
		public readonly string methodName;
		/// <summary>Create an incremental callback when OnValueChanged is called</summary>
		public CallbackAttribute(string methodName){
			this.methodName = methodName;
		}

        /// <summary>
        /// Drawn after ShowIf (0) and RequiredField (1).
        /// </summary>
        public override int priority { get { return 2; } }
    }

	/// <summary>
	/// Keeps the default int.MaxValue priority, so it sorts after the numbered drawers.
	/// </summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class DelayedFieldAttribute : DrawerAttribute
    {
        public DelayedFieldAttribute() {}
    }

    /// <summary>Draw the int input as a Layer mask</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class LayerFieldAttribute : DrawerAttribute
    {
        /// <summary>Draw the int input as a Layer mask</summary>
        public LayerFieldAttribute() {}
    }

	/// <summary>Draw the string input as a Tag popup</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class TagFieldAttribute : DrawerAttribute
    {
		/// <summary>Draw the string input as a Tag popup</summary>
		public TagFieldAttribute() {}
	}

    /// <summary>Draw the string input in a TextArea</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class TextAreaFieldAttribute : DrawerAttribute
    {
        public readonly int numberOfLines;
        /// <summary>Draw the string input in a TextArea</summary>
        public TextAreaFieldAttribute(int numberOfLines) {
            this.numberOfLines = numberOfLines;
        }
    }

	/// <summary>Draw an object field or string field in a popup with values derived from a folder</summary>
	[System.AttributeUsage(System.AttributeTargets.Field)]
	public class PopupFieldAttribute : DrawerAttribute
    {
        /// <summary>
        /// Empty when the constructor is called with no arguments.
        /// </summary>
        public readonly object[] options;
		/// <summary>Draw an object field or string field in a popup with values derived from a folder</summary>
		public PopupFieldAttribute(params object[] options) {
            this.options = options;
        }
	}

    /// <summary>Force GUILayout.ObjectField (default) instead of inspector when dealing with scene objects and ExposeField attribute only.</summary>
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class ForceObjectFieldAttribute : DrawerAttribute
    {
        public ForceObjectFieldAttribute() {}
    }
}
