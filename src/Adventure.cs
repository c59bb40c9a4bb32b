/*
 * Holds an adventure's metadata and creates, copies and rates it, alongside a per-player ratings
 * record and the container for its level contents. Adventure's public fields are written by JsonFx
 * serialization, while the fields marked JsonIgnore (new/unsaved/error flags, the thumbnail and
 * the level contents) exist only at runtime. The level contents sit in a separate AdventureData
 * object, so the metadata can be held while the contents are released through ClearData. Rating
 * goes through AdventureManager.inst.ratings: SetLevelRating posts a vote through
 * CoroutineHandler.DataConnection, and the reply arrives at SendRatingsComplete, which updates the
 * same ratings entry.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Pathfinding.Util;
using Pathfinding.Serialization.JsonFx;
using System.Collections.Generic;
using System;

public class Adventure
{
    public string id;
    public string name;
    public string creator;
    public string creatorid;
    public string description;
    public int displayOrder;
    public int musicid;
    public int themeid;
    public float timeOfDay;
    public int state;
    public uint version;
    public float gameversion;

    public int internalVersion;

    public int envEffect;
    public float envEffectAmount;

    public bool playable;
    public bool demo;

    public int diff;
    public int userdiff;

    public int mod1;
    public int mod2;
    public int mod3;

    public int complete;
    public int reported;

    [JsonIgnore]
    public bool isNew;
    [JsonIgnore]
    public bool unsaved;
    [JsonIgnore]
    public bool isDungeon;
    [JsonIgnore]
    public bool hasErrors;
    [JsonIgnore]
    public Texture2D thumbnail;

    [JsonIgnore]
    public AdventureData data;

    /// <summary>
    /// Each new adventure gets a fresh GUID string as its id. When GM.s exists, creator is taken
    /// from its playername. Several fields start at -1 (musicid, userdiff, reported, mod1 to mod3)
    /// rather than 0.
    /// </summary>
    public Adventure()
    {
        id = Pathfinding.Util.Guid.NewGuid().ToString();
        name = string.Empty;
        if (GM.s != null)
            creator = GM.s.playername;
        else
            creator = string.Empty;

        creatorid = string.Empty;
        description = string.Empty;
        themeid = 0;
        timeOfDay = 9;
        displayOrder = 0;
        state = 0;
        version = 1;
        internalVersion = 1;
        gameversion = 0f;
        envEffect = 0;
        envEffectAmount = 0.5f;
        musicid = -1;
        diff = 0;
        userdiff = -1;
        reported = -1;

        demo = false;
        playable = false;
        unsaved = false;
        isDungeon = false;
        data = null;
        thumbnail = null;
        isNew = false;
        hasErrors = false;
        mod1 = -1;
        mod2 = -1;
        mod3 = -1;

        complete = 0;
    }

    /// <summary>
    /// Copies only the editable settings. The id, creatorid, state, displayOrder, internalVersion,
    /// playable, demo, userdiff, complete, reported and every JsonIgnore field keep this instance's
    /// values.
    /// </summary>
    public void CopyFrom(Adventure from)
    {
        themeid = from.themeid;
        name = from.name;
        description = from.description;
        creator = from.creator;
        timeOfDay = from.timeOfDay;
        version = from.version;
        gameversion = from.gameversion;
        envEffect = from.envEffect;
        envEffectAmount = from.envEffectAmount;
        musicid = from.musicid;

        mod1 = from.mod1;
        mod2 = from.mod2;
        mod3 = from.mod3;

        diff = from.diff;
    }
    public void ClearData()
    {
        data = null;
    }
    
    public void GetNewID() { id = Pathfinding.Util.Guid.NewGuid().ToString(); }
    /// <summary>
    /// Reads the image bytes from persistentDataPath/z_{id}.bytes when that file exists. If it is
    /// missing, the thumbnail is left untouched. The 500x500 texture is created only on first use
    /// and is reused afterwards; Texture2D.LoadImage resizes it to the loaded image.
    /// </summary>
    public void LoadThumbnail()
    {
        string p = string.Format("{0}/z_{1}.bytes", Application.persistentDataPath, id);
        if (File.Exists(p))
        {
            if (thumbnail == null)
                thumbnail = new Texture2D(500, 500, TextureFormat.ARGB32, false);
            thumbnail.LoadImage(File.ReadAllBytes(p));
            thumbnail.name = name;
        }
    }
    /// <summary>
    /// Nothing is sent when no ratings entry has this adventure's id. A current_like of 0 counts as
    /// no earlier vote, so the form carries "new". Otherwise it carries "rep" plus the previous
    /// value in "old". The local current_like changes before the request, whether or not the
    /// request later succeeds.
    /// </summary>
    public void SetLevelRating(int rate)
    {
        AdventureRatings r = AdventureManager.inst.ratings.Find(p => p.id == id);
        if (r != null)
        {
            bool isNewVote = r.current_like == 0;
            int oldLike = r.current_like;
            r.current_like = rate;

            WWWForm form = new WWWForm();
            form.AddField("id", id);
            if (isNewVote)
                form.AddField("new", rate);
            else
            {
                form.AddField("rep", rate);
                form.AddField("old", oldLike);
            }
            CoroutineHandler.DataConnection(form, "http://levels.example/put_adventure_ratings2.php", SendRatingsComplete);
        }
    }
    /// <summary>
    /// A reply counts as successful only when success is true and it contains '|'. Field 0 is
    /// ignored. For a reply such as "x|10|2|5", likes becomes 10, dislikes 2 and nlikes 5.
    /// </summary>
    public void SendRatingsComplete(string data, bool success)
    {
        if (success && data.Contains("|"))
        {
            AdventureRatings r = AdventureManager.inst.ratings.Find(p => p.id == id);
            if (r != null)
            {
                Debug.Log("Data: " + data);
                string[] fields = data.Split("|"[0]);
                r.likes = Convert.ToInt32(fields[1]);
                r.dislikes = Convert.ToInt32(fields[2]);
                r.nlikes = Convert.ToInt32(fields[3]);
                Debug.LogError("Send Rating Successful = " + name + " likes:" + fields[1] + " dislikes:" + fields[2]);
            }
        }
        else
        {
            Debug.Log("Send Rating Failed : " + name + "  " + data);
        }
    }
}

public class AdventureRatings
{
    public string id;
    public int likes;
    public int dislikes;
    public int nlikes;
    public int plays;
    public int current_like;
    public int your_plays;
    public int current_report;
    public AdventureRatings()
    {
        id = string.Empty;
        likes = 0;
        nlikes = 0;
        dislikes = 0;
        your_plays = 0;
        plays = 0;
        current_like = 0;
        current_report = -1;
    }
}




/// <summary>
/// All six lists start empty, so none of them is null after construction. internalVersion starts at
/// 0 here, while Adventure starts at 1.
/// </summary>
public class AdventureData
{
    public string id;
    public IList<TileData> tiledata;
    public IList<PropData> propdata;

    public IList<MarkerData> markerData;
    public IList<EnemyMarkerData> enemyMarkerData;
    public IList<NPCMarkerData> npcMarkerData;

    public IList<LogicGateData> logicGateData;
    public int internalVersion;

    public AdventureData()
    {
        id = string.Empty;
        internalVersion = 0;
        tiledata = new List<TileData>();
        propdata = new List<PropData>();
        markerData = new List<MarkerData>();
        enemyMarkerData = new List<EnemyMarkerData>();
        npcMarkerData = new List<NPCMarkerData>();
        logicGateData = new List<LogicGateData>();
    }
}
