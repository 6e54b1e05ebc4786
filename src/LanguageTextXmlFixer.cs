using UnityEngine;

/// <summary>
/// Finishes the copy of a player or a sequence whose name carries the "|AnnotFix" mark: the mark
/// is taken out of the names and the copy is saved on the back end, then the caller goes on. The
/// component removes itself when done.
/// </summary>
public class LanguageTextXmlFixer : MonoBehaviour
{
	public const string ANNOT_FIX_MARK = "|AnnotFix";

	public void CheckPlayer(ModelBackEndPlayer player, Callback onDone)
	{
		player.name = RemoveMark(player.name);
		if (player.sequences != null)
		{
			foreach (ModelBackEndSequence sequence in player.sequences)
			{
				if (sequence != null)
					sequence.name = RemoveMark(sequence.name);
			}
		}

		ResourcesManager.backendCommunicator.UpdatePlayer(player, (json) =>
		{
			if (string.IsNullOrEmpty(json))
				Debug.LogWarning("Copied player " + player.id + " not saved after fix");
			End(onDone);
		});
	}

	public void CheckSequence(ModelBackEndSequence sequence, Callback onDone)
	{
		sequence.name = RemoveMark(sequence.name);

		ResourcesManager.backendCommunicator.UpdateSequence(GlobalModelManager.Instance.ProjectId, sequence.id.ToString(), sequence, (json) =>
		{
			if (string.IsNullOrEmpty(json))
				Debug.LogWarning("Copied sequence " + sequence.id + " not saved after fix");
			End(onDone);
		});
	}

	private static string RemoveMark(string name)
	{
		return string.IsNullOrEmpty(name) ? name : name.Replace(ANNOT_FIX_MARK, "");
	}

	private void End(Callback onDone)
	{
		if (onDone != null)
			onDone();
		Destroy(this);
	}
}
