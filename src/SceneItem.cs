/*
 * Holds one scene entry: a controller item paired with a value stored as a percentage, and
 * converts it to and from XML. ToXml writes an element named after the runtime type, with
 * attributes for the item type, the item index and the value. InitWithXml reads them back only
 * when the element name matches that type. While a live item is attached, index and type come from
 * it; otherwise they come from the fields restored from XML.
 */
namespace BRATAZO.Dalie64PlugIn {
  using System;
  using System.Xml;
  public class SceneItem   {
    public virtual XmlElement ToXml(XmlDocument doc) {
      XmlElement el = doc.CreateElement(this.GetType().Name);
      XmlAttribute attr = null;
      if (this.ItemType != null) {
        attr = doc.CreateAttribute("itemtype");
        attr.Value = this.ItemType.FullName;
        el.Attributes.Append(attr);
      }
      // The index defaults to -1 when no item is attached and none was read, and in that case the
      // attribute is left out.
      if (this.ItemIndex >= 0) {
        attr = doc.CreateAttribute("itemindex");
        attr.Value = this.ItemIndex.ToString();
        el.Attributes.Append(attr);
      }
      attr = doc.CreateAttribute("value");
      attr.Value = this.ItemValueValue.ToString();
      el.Attributes.Append(attr);
      return el;
    }
    public virtual void InitWithXml(XmlElement element) {
      if (element != null && element.Name == this.GetType().Name) {
        XmlAttribute attr = element.Attributes["itemtype"];
        if (attr != null && !string.IsNullOrEmpty(attr.Value)) {
          // When the type name cannot be resolved, this stores null.
          this._itemType = Type.GetType(attr.Value);
        }
        int num;
        attr = element.Attributes["itemindex"];
        if (attr != null && !string.IsNullOrEmpty(attr.Value) && int.TryParse(attr.Value, out num)) {
          this._itemIndex = num;
        }
        attr = element.Attributes["value"];
        if (attr != null && !string.IsNullOrEmpty(attr.Value) && int.TryParse(attr.Value, out num)) {
          // The parsed number is narrowed to a byte first, so in an unchecked context 300 becomes
          // 44.
          this.ItemValue = (ItemValueEnum)((byte)num);
        }
      }
    }
    private int _itemIndex = -1;
    public ControllerItem Item {
      get {
        return this._item;
      }
      set {
        this._item = value;
        // Clearing the restored index and type keeps them from outliving the new item; the getters
        // then read from it.
        this._itemIndex = -1;
        this._itemType = null;
      }
    }
    private ControllerItem _item;
    public int ItemIndex {
      get {
        if (this._item != null) {
          return this._item.Index;
        }
        return this._itemIndex;
      }
    }
    public Type ItemType {
      get {
        if (this._item != null) {
          return this._item.GetType();
        }
        return this._itemType;
      }
    }
    private Type _itemType;
    public string ItemName {
      get {
        if (this._item != null) {
          return this._item.DisplayName;
        }
        return null;
      }
      // NO SET: we cannot get a name back and find the Item ...
    }
    public ItemValueEnum ItemValue {
      get { return this._itemValue; }
      set { this._itemValue = value; }
    }
    private ItemValueEnum _itemValue;
    public int ItemValueValue {
      get { return (int)this._itemValue; }
      set { this._itemValue = (ItemValueEnum)value; }
    }
    public byte Value {
      get {
        Byte percent = (byte)this._itemValue;
        // Scales the percentage to the 0–255 range, so 100 gives 255.
        int val = (int)Math.Round(percent * 2.55);
        return (byte)val;
      }
      set {
        // Converts back to a percentage, so 128 gives 50.196, which rounds to 50.
        Byte percent = (byte)Math.Round(value * 100.0f / 255f);
        this._itemValue = (ItemValueEnum)percent;
      }
    }
    } // SceneItem
} // BRATAZO.Dalie64PlugIn namespace
