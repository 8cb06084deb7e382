using System.Collections.ObjectModel;

namespace KinoStats.Configuration.Api.Results;

/// <summary>
/// Stores the list of the numbers founded in the rows of the last drawed numbers and the amount of numbers founded
/// in <see cref = "NumbersFounded"/>
/// </summary>
public class DrawsNumberFrequencyResults
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="numbersFoundedCount">List with the amount of numbers founded in the rows of the last drawed numbers list</param>
    /// <param name="numbersFounded">List with the numbers founded in the rows of the last drawed numbers list</param>
    public DrawsNumberFrequencyResults(int[] numbersFoundedCount, int[] numbersFounded)
    {
        // The collection wraps the caller's array rather than copying it, so later writes to that
        // array show through here. Because an array is fixed-size, Add, Insert and Remove throw
        // NotSupportedException. A null array throws ArgumentNullException.
        NumbersFoundedCount = new Collection<int>(numbersFoundedCount);
        // This wraps its array the same way as the counts above.
        NumbersFounded = new Collection<int>(numbersFounded);
    }

    /// <summary>
    /// List with the amount of numbers founded in the rows of the last drawed numbers list
    /// </summary>
    public Collection<int> NumbersFoundedCount { get; }

    /// <summary>
    /// List with the numbers founded in the rows of the last drawed numbers list
    /// </summary>
    public Collection<int> NumbersFounded { get; }
}
