namespace App
{
    /// <summary>
    /// The application as bound in the container; nothing is read through it.
    /// </summary>
    public interface IApplication
    {
    }
}
