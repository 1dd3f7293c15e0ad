namespace ACME.Interface
{
    /// <summary>
    /// The running application as the views see it.
    /// </summary>
    public interface IApp
    {
        IContext context { get; }

        object FindResource(string name);
    }
}
