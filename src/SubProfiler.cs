/// <summary>
/// Constructor and Dispose are empty, so using blocks around it do nothing.
/// </summary>
public class SubProfiler : System.IDisposable {

    public SubProfiler(string name) {
    }
    
    public void Dispose() {
    }
}
