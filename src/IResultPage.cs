/*
 * Result page contract: Run yields steps of the page while working with the given processor.
 */
using System.Collections;

public interface IResultPage
{
    IEnumerator Run(BaseGameResultProcessor inProcessor);
}
