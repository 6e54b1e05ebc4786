/*
 * Describes one project as JSON data that is either a player, when playerId is non-empty, or a
 * manual. The Get accessors pick the player or manual field by that test. Title and description
 * are the exception: they always come from the localized player fields.
 */
using System;
using UnityEngine;

[System.Serializable]
public class ProjectModel
{
    public string pubCode = string.Empty;
    public double presemptionDate;
    public string cryptedPassword = string.Empty;
    public bool contractUnlimited;
    public string localizedPlayerTitle = string.Empty;
    public string localizedPlayerDescription = string.Empty;
    public string loadingImageUrl = string.Empty;
    public double lastUpdatedDocumentId;
    public string publicationId = string.Empty;
    public string playerId = string.Empty;
    /// <summary>
    /// Left out of JSON, so it never travels through Serialize or Deserialize.
    /// </summary>
    [NonSerialized]
    public ProjectModel.ProjectState m_State = ProjectModel.ProjectState.Updated;
    public string documentId = string.Empty;
    public double playerLastModification;
    public string playerThumbnailUrl = string.Empty;
    public string[] sequencesThumbnailUrlList;
    public URLWithType[] playerMediaUrlList;
    public string[] sequencesIdList;
    public string manuelId;
    public double manuelLastModification;
    public string manuelThumbnailUrl;
    public ProjectModel[] publicationInfos;
    public bool datakitConvertStillRuning;


    public enum ProjectState
    {
        NotOnline,
        NotUptoDated,
        Updated,
        Obsolete,
    }

    public ProjectModel()
    {
    }

    /// <summary>
    /// Copies every field except contractUnlimited and m_State, which keep their defaults; arrays
    /// are shared with the source, not cloned.
    /// </summary>
    public ProjectModel(ProjectModel pm)
    {
        this.pubCode = pm.pubCode;
        this.publicationId = pm.publicationId;
        this.playerId = pm.playerId;
        this.documentId = pm.documentId;
        this.lastUpdatedDocumentId = pm.lastUpdatedDocumentId;
        this.playerLastModification = pm.playerLastModification;
        this.presemptionDate = pm.presemptionDate;
        this.cryptedPassword = pm.cryptedPassword;
        this.playerThumbnailUrl = pm.playerThumbnailUrl;
        this.sequencesThumbnailUrlList = pm.sequencesThumbnailUrlList;
        this.playerMediaUrlList = pm.playerMediaUrlList;
        this.localizedPlayerTitle = pm.localizedPlayerTitle;
        this.localizedPlayerDescription = pm.localizedPlayerDescription;
        this.sequencesIdList = pm.sequencesIdList;
        this.manuelId = pm.manuelId;
        this.manuelLastModification = pm.manuelLastModification;
        this.manuelThumbnailUrl = pm.manuelThumbnailUrl;
        this.publicationInfos = pm.publicationInfos;
        this.loadingImageUrl = pm.loadingImageUrl;
        this.datakitConvertStillRuning = pm.datakitConvertStillRuning;
    }

    public string Serialize() => JsonUtility.ToJson(this);

    /// <summary>
    /// Returns null instead of throwing when JsonUtility rejects the text.
    /// </summary>
    public static ProjectModel Deserialize(string json)
    {
        try
        {
            return JsonUtility.FromJson<ProjectModel>(json);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// An empty or null playerId marks a manual, whose id, date and thumbnail then come from the
    /// manuel fields.
    /// </summary>
    public bool IsPlayer() => !string.IsNullOrEmpty(this.playerId);

    public double GetLastModification() => !this.IsPlayer() ? this.manuelLastModification : this.playerLastModification;

    public string GetId() => !this.IsPlayer() ? this.manuelId : this.playerId;

    public string GetThumbnailUrl() => !this.IsPlayer() ? this.manuelThumbnailUrl : this.playerThumbnailUrl;

    /// <summary>
    /// Returns the player title for either kind of project.
    /// </summary>
    public string GetLocalizedTitle() => this.localizedPlayerTitle;

    public string GetLocalizedDescription() => this.localizedPlayerDescription;
}
