using System.Collections;

// The half of ResultScene that shows the characters first collected in this battle.
public partial class ResultScene
{
    // The rewards are already in the result's slots: only the acquisition cut scene of each new card plays.
    private IEnumerator ProcessShowNewCharacters()
    {
        yield return StartCoroutine(G.ShowAcquiredItemsInfo(true));
    }
}
