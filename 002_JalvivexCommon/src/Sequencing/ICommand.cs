namespace Jalvivex.Common.Sequencing
{
    /// <summary>
    /// An action that a NamedCommandSequencer runs once its sequence has finished.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }
}
