/*
 * Keeps the application's current UI culture in one lazily created shared instance. It saves each
 * change to the Culture setting and announces it, with old and new values, through CultureChanged.
 * At construction, the saved setting (or the thread culture when the setting is empty) is checked
 * against the localization cultures found with the assembly, and en-GB replaces it when no
 * translation exists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using ArmoniaProManager.Properties;
using PowersoftSDK.ComponentModel;
using PowersoftSDK.Diagnostics.Logging;
using PowersoftSDK.Extensions;
using PowersoftSDK.Globalization;
using PowersoftSDK.Globalization.Interfaces;

namespace ArmoniaProManager.Framework;

public class CultureHost : ICultureHost
{
	private static class Instancer
	{
		internal static readonly CultureHost _Instance = new CultureHost();
	}

	private CultureInfo m_Culture;

	public static CultureHost Instance => Instancer._Instance;

	private static CultureInfo GetCultureInfo(string cultureName)
	{
		if (!string.IsNullOrEmpty(cultureName))
		{
			return CultureInfo.GetCultureInfo(cultureName);
		}
		return Thread.CurrentThread.CurrentCulture;
	}

	public event EventHandler<ValueChangedEventArgs<CultureInfo>> CultureChanged;

	public CultureInfo DefaultCulture => CultureInfo.GetCultureInfo("en-GB");

	public CultureInfo Culture
	{
		get
		{
			return m_Culture;
		}
		set
		{
			SetCulture(value);
		}
	}

	/// <summary>
	/// Only International is offered, and MeasureSystem itself is a plain property that is not
	/// checked against this list.
	/// </summary>
	private Collection<MeasureSystem> m_availableMeasureSystems = new Collection<MeasureSystem> { MeasureSystem.International };

	private CultureHost()
	{
		MeasureSystem = MeasureSystem.International;
		// Runs before any subscriber can attach, so setting the initial culture raises no observed
		// change.
		SetCulture(EnsureCulture(GetCultureInfo(Settings.Default.Culture)));
	}

	private CultureInfo EnsureCulture(CultureInfo culture)
	{
		if (typeof(CultureHost).Assembly.GetAvailableLocalizationCultures(SearchOption.AllDirectories).Contains(culture))
		{
			return culture;
		}
		LogManager.WriteInformation("No translation available for " + culture.Name + ", falling back to " + DefaultCulture?.ToString());
		return DefaultCulture;
	}

	private void SetCulture(CultureInfo value)
	{
		// Null and identical values are ignored, so assigning the current culture neither rewrites
		// the setting nor raises the event.
		if (value != null && m_Culture != value)
		{
			CultureInfo oldValue = m_Culture;
			m_Culture = value;
			Settings.Default.Culture = value.Name;
			this.CultureChanged?.Invoke(this, new ValueChangedEventArgs<CultureInfo>(oldValue, value));
		}
	}

	public ReadOnlyCollection<MeasureSystem> AvailableMeasureSystems => m_availableMeasureSystems.AsReadOnly();

	public MeasureSystem MeasureSystem { get; set; }
}
