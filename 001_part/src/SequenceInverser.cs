using System;

/// <summary>
/// Builds the inverse of the current sequence (its steps in reverse order) and hands back the new sequence id.
/// </summary>
public class SequenceInverser
{
    public void InverseSequence(Callback<int> onDone)
    {
        throw new NotImplementedException();
    }
}
