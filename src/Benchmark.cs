/*
 * Times a using block: the stopwatch starts in the constructor, and Dispose logs the name with the
 * elapsed time.
 */
using System;
using System.Diagnostics;

public class Benchmark : IDisposable {
	private readonly string benchmarkName;
	private readonly Stopwatch timer = new Stopwatch();

	public Benchmark( string benchmarkName ) {
		this.benchmarkName = benchmarkName;
		this.timer.Start();
	}

	public void Dispose() {
		this.timer.Stop();
		UnityEngine.Debug.Log(this.benchmarkName + " " + this.timer.Elapsed);
	}
}
