/*
 * Paged state query filtered by lists of source and state type ids.
 */
using System.Collections.Generic;
    
namespace Ixdalin.MapView.Api.Models
{
	public class StateQuery : PagedQuery
	{
		public IList<string> SourceIds { get; set; }

		public IList<string> StateTypeIds { get; set; }
	}
}
