using System;
using zaldaNia.Algorithms;

/// <summary>
/// A node or edge map over a backing <see cref="IDataMap"/> that can be reset to one default value
/// for every element at once: <see cref="SetDefault"/> only starts a new version, and entries
/// written in an older version read as the default. The orthogonal edge router resets its
/// per-search distances and costs this way before each path search.
/// </summary>
internal class VersionedDoubleMap : IEdgeMap, INodeMap {
	private sealed class Entry {
		internal int version;
		internal object value;
	}

	private readonly IDataMap store;
	private object defaultValue;
	private int version;

	internal VersionedDoubleMap(IDataMap store, double defaultValue) : this(store, (object)defaultValue) {
	}

	protected VersionedDoubleMap(IDataMap store, object defaultValue) {
		this.store = store;
		this.defaultValue = defaultValue;
	}

	/// <summary>Makes every element read as the given value until it is set again.</summary>
	public virtual void SetDefault(double value) {
		SetDefaultValue(value);
	}

	protected void SetDefaultValue(object value) {
		defaultValue = value;
		version++;
	}

	public virtual object Get(object dataHolder) {
		Entry entry = store.Get(dataHolder) as Entry;
		return entry != null && entry.version == version ? entry.value : defaultValue;
	}

	public virtual void Set(object dataHolder, object value) {
		Entry entry = store.Get(dataHolder) as Entry;
		if (entry == null) {
			entry = new Entry();
			store.Set(dataHolder, entry);
		}
		entry.version = version;
		entry.value = value;
	}

	public virtual double GetDouble(object dataHolder) {
		return Convert.ToDouble(Get(dataHolder));
	}

	public virtual int GetInt(object dataHolder) {
		return Convert.ToInt32(Get(dataHolder));
	}

	public virtual bool GetBool(object dataHolder) {
		object value = Get(dataHolder);
		return value is bool ? (bool)value : Convert.ToDouble(value) != 0.0;
	}

	public virtual void SetDouble(object dataHolder, double value) {
		Set(dataHolder, value);
	}

	public virtual void SetInt(object dataHolder, int value) {
		Set(dataHolder, value);
	}

	public virtual void SetBool(object dataHolder, bool value) {
		Set(dataHolder, value);
	}
}

/// <summary>
/// The integer form of <see cref="VersionedDoubleMap"/>: a map that <see cref="SetDefault"/>
/// resets for every element at once.
/// </summary>
internal class VersionedIntMap : VersionedDoubleMap {
	internal VersionedIntMap(IDataMap store, int defaultValue) : base(store, (object)defaultValue) {
	}

	/// <summary>Makes every element read as the given value until it is set again.</summary>
	public virtual void SetDefault(int value) {
		SetDefaultValue(value);
	}
}
