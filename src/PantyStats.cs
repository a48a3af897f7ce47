/*
 * Holds XML-serializable values where id and panty_id are attributes and the other fields are
 * elements.
 */
using System.Xml.Serialization;


public class PantyStats
{
	
	[XmlAttribute("id")]
	public string id;
    [XmlAttribute("panty_id")]
    public string p_id;
    public bool locked;
	public bool maxedOut;
	public int pChance;
	public int chance;
	public int cost;
	public bool canSpawn;
}
