// Stand-in for the Azure Mobile Apps client: a table is the JSON array in <folder>/<TypeName>.json (folder BRINOLOR_MOBILE_SERVICE, default stubs/data); no folder = service unreachable.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Microsoft.WindowsAzure.MobileServices
{
	public class MobileServiceClient
	{
		public MobileServiceClient(string t_lp_Url)
		{
			Url = t_lp_Url;
		}

		public string Url { get; }

		public IMobileServiceTable<T> GetTable<T>()
		{
			return new MobileServiceTable<T>(this);
		}

		/// <summary>The folder the variable names, else stubs/data under the current folder or a folder above the executable.</summary>
		internal static string Folder()
		{
			var path = Environment.GetEnvironmentVariable("BRINOLOR_MOBILE_SERVICE");
			if (!string.IsNullOrEmpty(path)) return path;
			var rel = Path.Combine("stubs", "data");
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && !Directory.Exists(rel); dir = dir.Parent)
				if (Directory.Exists(Path.Combine(dir.FullName, rel))) return Path.Combine(dir.FullName, rel);
			return rel;
		}
	}

	public interface IMobileServiceTable<T>
	{
		Task<MobileServiceCollection<T>> ToCollectionAsync(int pageSize);
	}

	class MobileServiceTable<T> : IMobileServiceTable<T>
	{
		readonly MobileServiceClient mClient;

		public MobileServiceTable(MobileServiceClient t_Client)
		{
			mClient = t_Client;
		}

		public async Task<MobileServiceCollection<T>> ToCollectionAsync(int pageSize)
		{
			var folder = MobileServiceClient.Folder();
			if (!Directory.Exists(folder))
				throw new HttpRequestException("The mobile service at " + mClient.Url + " cannot be reached.");
			var rows = JsonConvert.DeserializeObject<List<T>>(await File.ReadAllTextAsync(Path.Combine(folder, typeof(T).Name + ".json")));
			var collection = new MobileServiceCollection<T>(rows, pageSize);
			await collection.LoadMoreItemsAsync();
			return collection;
		}
	}

	/// <summary>The rows received so far; each LoadMoreItemsAsync adds the next page.</summary>
	public class MobileServiceCollection<T> : ObservableCollection<T>
	{
		readonly List<T> mRows;
		readonly int mPageSize;

		internal MobileServiceCollection(List<T> t_Rows, int t_n_PageSize)
		{
			mRows = t_Rows ?? new List<T>();
			mPageSize = Math.Max(1, t_n_PageSize);
		}

		public bool HasMoreItems => Count < mRows.Count;

		public Task<int> LoadMoreItemsAsync(int count = 0)
		{
			var page = mRows.Skip(Count).Take(count > 0 ? count : mPageSize).ToList();
			foreach (var row in page)
				Add(row);
			return Task.FromResult(page.Count);
		}
	}
}
