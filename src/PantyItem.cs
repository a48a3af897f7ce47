/*
 * Holds one item's XML-bound data: id, panty_id and index map to XML attributes, and the other
 * public fields serialize as child elements.
 */
using System.Xml.Serialization;

public class PantyItem
{
	[XmlAttribute("id")]
	public string id;
    [XmlAttribute("panty_id")]
    public string p_id;
    [XmlAttribute("index")]
	public int index;

	public string name;
	public string description;
	public string effect;
    public string filename;
    public int defaultChance;
    public int defaultCost;
    public int revertChance;
    public int floorMin;
    public int floorMax;
}
