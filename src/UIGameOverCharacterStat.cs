/// <summary>
/// Fills one row of a game-over statistics table and shows or hides it by toggling root. A
/// character row gets a name, a time and five counts. A totals row gets only the counts, and it
/// repositions itself beneath the character rows using GM.theCharacters.Count.
/// </summary>
public class UIGameOverCharacterStat : UnityEngine.MonoBehaviour
{
   public UnityEngine.GameObject root;
   public UILabel _name;
   public UILabel _time;
   public UILabel _deaths;
   public UILabel _kills;
   public UILabel _chests;
   public UILabel _loot;
   public UILabel _gold;

   /// <summary>
   /// Counts are written with ToString, while time arrives already formatted; root is activated
   /// only after all seven labels are set.
   /// </summary>
   public void Populate(string name, string time, int deaths, int kills, int chests, int loot, int gold)
   {
      this._name.text = name;
      this._time.text = time;
      this._deaths.text = deaths.ToString();
      this._kills.text = kills.ToString();
      this._chests.text = chests.ToString();
      this._loot.text = loot.ToString();
      this._gold.text = gold.ToString();
      this.root.SetActive(true);
   }


   public void PopulateTotal(int deaths, int kills, int chests, int loot, int gold)
   {
      // The name and time cells are blanked, so the totals row shows only the summed counts.
      this._name.text = string.Empty;
      this._time.text = string.Empty;
      this._deaths.text = deaths.ToString();
      this._kills.text = kills.ToString();
      this._chests.text = chests.ToString();
      this._loot.text = loot.ToString();
      this._gold.text = gold.ToString();
      // Totals row sits one row below the last character row, rows being 24 units apart; with 3
      // characters it lands at y = -96.
      this.transform.localPosition = new UnityEngine.Vector3(0f, (GM.theCharacters.Count + 1) * -24, 0f);
      this.root.SetActive(true);
   }


   /// <summary>
   /// Only root is deactivated; the label text stays until the next Populate or PopulateTotal call
   /// overwrites it.
   /// </summary>
   public void Hide()
   {
      this.root.SetActive(false);
   }
}
