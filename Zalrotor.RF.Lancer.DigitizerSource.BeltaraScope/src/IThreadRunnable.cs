/// <summary>
/// Declares a contract with one parameterless, result-free Run method for work a thread can
/// execute.
/// </summary>
public interface IThreadRunnable
{
	void Run();
}
