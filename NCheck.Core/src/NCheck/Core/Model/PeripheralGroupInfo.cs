/*
 * Holds one peripheral configuration with its peripherals, the register event results gathered for
 * them and related view-model objects. It also carries flags for verification, self-enrollment and
 * data readiness.
 */
namespace NCheck.Core.Model;

using System.Collections.Generic;

public class PeripheralGroupInfo
{

	public PeripheralConfiguration PeripheralConfiguration
	{
		get; set;
	}

	public List<Peripheral> PeripheralList
	{
		get; set;
	}

	public List<RegisterEventData> Results;

	public List<object> ViewModelObjects
	{
		get; set;
	}

	public bool NeedVerification
	{
		get;
		set;
	}

	public bool SelfEnrollActivated
	{
		get; set;
	}

	public bool IsDataReady
	{
		get; set;
	}

	/// <summary>
	/// Starts all three lists empty so callers can add to them without assigning them first.
	/// </summary>
	public PeripheralGroupInfo() : base()
	{
		PeripheralList = new();
		Results = new();
		ViewModelObjects = new();
	}
}
