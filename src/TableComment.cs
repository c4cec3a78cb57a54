/// <summary>
/// A table row that carries a free-text comment.
/// </summary>
public interface TableComment
{
    void SetComment(string comment);

    string GetComment();
}
