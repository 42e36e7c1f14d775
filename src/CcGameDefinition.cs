/*
 * Plain data shape for one game: settings, observable collections of locations, outsiders and
 * messages, plus error code and message, a code string and uploaded file strings.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace RentaTia {
	public class CcGameDefinition {
		public CcSettings Settings { get; set; }
		public ObservableCollection<CcLocation> Locations { get; set; }
		public ObservableCollection<CcOutsider> Outsiders { get; set; }
		public ObservableCollection<CcMessage> Messages { get; set; }
		public int ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
		public string Code { get; set; }
		public List<string> UploadedFiles { get; set; }
	}
}
