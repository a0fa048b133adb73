/*
 * Holds one selectable option's localized name, localized info text and icon name, and writes them
 * to or reads them back from an SMAP under the keys name, info and icon.
 */
using UnityEngine;
using FastSerialization;
using Refugees.EditorAttributes;

public class OptionNode : IFSSerializable {

    [EditInEditor]
    public LText name { get; set; }
    [EditInEditor]
    public LText info { get; set; }
    [EditInEditor]
    [Image("ResourcesLib")]
    public string icon { get; set; }
    
    public virtual void OnSerialize(SMAP map) {
        // GetType() returns the runtime type, so a subclass instance records its own type name
        // here rather than OptionNode's.
        map.name = FS_Utility.GetFastSerializationTypeName(GetType());
        map["name"] = this.name;
        map["info"] = this.info;
        map.Strings["icon"] = this.icon;
    }
    
    public virtual void OnDeserialize(SMAP map) {
        this.name = (LText)map["name"];
        this.info = (LText)map["info"];
        this.icon = map.Strings["icon"];
    }
}
