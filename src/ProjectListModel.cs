/*
 * Holds the list of projects as JSON data, finds entries by id, and saves or loads the list to a
 * file. An entry's id is its playerId when it has one and its manuelId otherwise; lookups return
 * the first match.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class ProjectListModel
{
    public long _lastUpdateAll = -1;

    public List<ProjectModel> m_Projects;

    /// <summary>
    /// Returns null when no entry matches; GetProjectModelIndexByProjectId does the same search and
    /// returns -1 instead.
    /// </summary>
    public ProjectModel GetProjectModelByProjectId(string projectId)
    {
        foreach(ProjectModel projectModel in this.m_Projects)
        {
            if (projectModel.IsPlayer())
            {
                if (projectModel.playerId != projectId)
                    continue;
                return projectModel;
            }
            else if (projectModel.manuelId == projectId)
                return projectModel;
        }
        return null;
    }

    public int GetProjectModelIndexByProjectId(string projectId)
    {
        for (int index = 0; index < this.m_Projects.Count; ++index)
        {
            if (this.m_Projects[index].IsPlayer())
            {
                if (this.m_Projects[index].playerId == projectId)
                    return index;
            }
            else if (this.m_Projects[index].manuelId == projectId)
                return index;
        }
        return -1;
    }

    /// <summary>
    /// True while any entry still has a conversion running.
    /// </summary>
    public bool HasModelLeftToDownload() => this.m_Projects.Exists(p => p.datakitConvertStillRuning);

    public string Serialize() => JsonUtility.ToJson(this);

    public void Save(string path)
    {
        // File.CreateText overwrites an existing file.
        StreamWriter streamWriter = File.CreateText(path);
        streamWriter.WriteLine(this.Serialize());
        streamWriter.Close();
    }

    public static ProjectListModel Deserialize(string json) => JsonUtility.FromJson<ProjectListModel>(json);

    /// <summary>
    /// No exception is caught here, unlike ProjectModel.Deserialize, so a missing file or invalid
    /// JSON reaches the caller.
    /// </summary>
    public static ProjectListModel Load(string path)
    {
        using (StreamReader streamReader = new StreamReader(path))
            return ProjectListModel.Deserialize(streamReader.ReadToEnd());
    }

    public double CheckProjectModelVersionForProjectId(string projectId)
    {
        ProjectModel projectModelByProjectId = this.GetProjectModelByProjectId(projectId);
        // Returns the modification value for whichever kind the entry is, or 0 when no entry has
        // the id.
        return projectModelByProjectId != null ? (!projectModelByProjectId.IsPlayer() ? projectModelByProjectId.manuelLastModification : projectModelByProjectId.playerLastModification) : 0.0;
    }

    /// <summary>
    /// Looks through the publicationInfos of manual entries only; entries with null
    /// publicationInfos are skipped.
    /// </summary>
    public bool IsPlayertIdContainsInAnyManual(string playerId) => this.m_Projects.Exists(project => !project.IsPlayer() && project.publicationInfos != null && project.publicationInfos.ToList().Exists(player => player.playerId == playerId));

    public bool IsPlayertIdContainsInProject(string playerId) => this.m_Projects.Exists(project => project.IsPlayer() && project.playerId == playerId);
}
