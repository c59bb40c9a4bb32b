/*
 * Fills one row of a creator leaderboard table from a CreatorLeaderboard record, positioning the
 * row by its index and tinting its background when the row belongs to the viewer. A null record
 * hides the row instead of filling it.
 */
using System;
using UnityEngine;

public class UICreatorLeaderboard : MonoBehaviour
{
    public Transform _transform;

    public UILabel rank;

    public UILabel creator;

    public UILabel adventures;

    public UILabel plays;

    public UILabel likes;

    public UILabel neutral;

    public UILabel dislikes;

    public UILabel total;

    public UISprite back;

    public Color colorYou;

    public Color colorNotYou;

    public void Populate(int index, CreatorLeaderboard stat, bool you)
    {
        if (stat != null)
        {
            // Rows stack downward 26 units apart from y = 208, so index 0 sits at 208 and index 3
            // at 130.
            this._transform.localPosition = new Vector3(-507f, 208 - index * 26, 0f);
            base.name = string.Format("leaderboard_row_{0}", index);
            this.back.color = (you ? this.colorYou : this.colorNotYou);
            // The shown rank is one-based, so index 0 displays as 1.
            this.rank.text = (index + 1).ToString();
            this.creator.text = stat.creator.ToUpper();
            this.adventures.text = stat.adventures.ToString();
            this.plays.text = stat.plays.ToString();
            this.likes.text = stat.likes.ToString();
            this.neutral.text = stat.nlikes.ToString();
            this.dislikes.text = stat.dislikes.ToString();
            // The total column is filled from the record's rank field.
            this.total.text = stat.rank.ToString();
        }
        else
        {
            NGUITools.SetActive(base.gameObject, false);
        }
    }
}
