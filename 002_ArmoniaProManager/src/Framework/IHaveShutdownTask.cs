/*
 * A screen implements this to hand back a Caliburn.Micro result that runs as its cleanup before
 * closing.
 */
using Caliburn.Micro;

namespace ArmoniaProManager.Framework
{
    public interface IHaveShutdownTask
    {
        /// <returns>Returns an <seealso cref="IResult"/> object with the opertation to be performed.</returns>
        IResult GetShutdownTask();
    }
}
