using System;


namespace VALNEVIK.Huxley.UI.Controllers.LookupControls
{
  /// <summary>
  /// Carries the id of the item a delete refers to.
  /// </summary>
  public class DeleteItemEventArgs : EventArgs
  {
    /// <summary>
    /// Gets the identifier of the item.
    /// </summary>
    /// <value>The identifier.</value>
    public int? Identifier { get; private set; }

    /// <summary>
    /// The constructor always sets a value, so Identifier is never null for instances built here.
    /// </summary>
    public DeleteItemEventArgs(int identifier)
    {
      Identifier = identifier;
    }
  }
}
