/*
 * Keeps a list of host and port pairs in PlayerPrefs and shows it in a scroll view, where a click
 * fills the host and port input fields. Each pair is stored as one "host_port" string under the
 * keys "connectionkeyhost_0", "connectionkeyhost_1" and so on. GetList reads these back until the
 * first missing or empty key, so the indices must stay contiguous. SaveHost appends a pair unless
 * an equal one exists. ShowList first runs TrimList, which removes duplicates or seeds two
 * defaults when nothing is stored, and then lists every entry.
 */
#define ENABLE_LOG
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace MrGrpcStreamView {

   public class ConnetionInfoPool : MonoBehaviour {
      private const string TAG = "[ConnectionInfoPool]";
      private const string CONNECTION_KEY_HOST = "connectionkeyhost";
      /// <summary>
      /// Working copy read by the one-argument SetList; SaveHost reloads it from PlayerPrefs before
      /// appending, so what gets written starts from the stored list.
      /// </summary>
      private List<ConnectionData> infoList = new List<ConnectionData>();
      
      public GameObject scrollViewPanel;
      public MosScrollViewBaseItemContainer scrollViewItemContainer;
      public TMP_InputField inputHost;
      public TMP_InputField inputPort;
      

      void Awake() {
         // The row index passed to OnItemClicked equals the list position because ShowList inserts
         // each row at its loop index.
         scrollViewItemContainer.SetItemClickListener(OnItemClicked);
      }
      
      public void SaveHost(string host, int port) {
         infoList = GetList(CONNECTION_KEY_HOST);
         // Ports are compared as strings, so SaveHost("myhost", 8080) matches a stored entry whose
         // port text is "8080"; a match leaves storage untouched.
         if (infoList.Find(v => v.Host.Equals(host) && v.Port.Equals("" + port)) != null) {
            return;
         }

         var connectionData = new ConnectionData() {
            Host = host,
            Port = "" + port
         };
         infoList.Add(connectionData);
         SetList(CONNECTION_KEY_HOST);
      }

      public void ShowList() {
         // TrimList runs first so duplicates are gone, and an empty store gets default entries,
         // before the list is read.
         TrimList();
         var infoList = GetList(CONNECTION_KEY_HOST);
         if (infoList.Count > 0) {
            scrollViewPanel.SetActive(true);
            scrollViewItemContainer.ClearItem();
            
            for (int i = 0; i < infoList.Count; i++) {
               var item = new MosScrollViewBaseItem() {
                  Content = "Host : " + infoList[i].Host + ", Port : " + infoList[i].Port
               };
               scrollViewItemContainer.InsertItem(i, item);
            }
         }
         else {
            Debug.LogError($"{TAG} ShowSavedConnectionList data NULL");
         }
      }

      private void TrimList(){
         List<ConnectionData> infoList = GetList(CONNECTION_KEY_HOST);
         if (infoList.Count > 0) {
            HashSet<string> hs = new HashSet<string>();
            for (int i = 0; i < infoList.Count; i++) {
               // Entries collapse by their ToString text; each key is deleted so that, if the set
               // ends up smaller, the old tail keys vanish and GetList stops at the new count.
               hs.Add(infoList[i].ToString());
               PlayerPrefs.DeleteKey($"{CONNECTION_KEY_HOST}_{i}");
            }

            // A HashSet has no defined enumeration order, so the rewritten list may not keep the
            // saved order.
            SetList(CONNECTION_KEY_HOST, this.ToListFromSet(hs));
         }
         else { // add default item
            var connectionData = new ConnectionData {
               Host = "localHost",
               Port = "1004"
            };
            infoList.Add(connectionData);
               
            connectionData = new ConnectionData {
               Host = "203.0.113.10",
               Port = "1000"

            };
            infoList.Add(connectionData);
            SetList(CONNECTION_KEY_HOST, infoList);
         }
      }

      public void HideList() {
         scrollViewPanel.SetActive(false);
      }
      

      private List<ConnectionData> GetList(string baseKey) {
         var index = 0;
         var infoList = new List<ConnectionData>();
         while (true) {
            var strHostPort = PlayerPrefs.GetString($"{baseKey}_{index}", null);
            if (string.IsNullOrEmpty(strHostPort)) {
               break;
            }

            var splitted = strHostPort.SplitString('_');
            // The first piece is the host and the second the port, matching the "host_port" text
            // that SetList writes.
            var host = string.IsNullOrEmpty(splitted[0]) ? "localhost" : splitted[0];
            var port = splitted.Length > 1 ? splitted[1] : "1004";
            var connectionData = new ConnectionData() {
               Host = host,
               Port = port
            };
            infoList.Add(connectionData);
            index++;
         }
      	
         return infoList;
      }
   	
      private void SetList(string baseKey) {
         Debug.Log($"{TAG} SetList before count : {infoList.Count}");

         if (infoList.Count < 1) {
            Debug.LogError($"{TAG} SetList no data");
            return;
         }

         for (var i = 0; i < infoList.Count; i++) {
            var key = $"{baseKey}_{i}";
            var strHostPort = infoList[i].Host + "_" + infoList[i].Port;
            PlayerPrefs.SetString(key, strHostPort);
            // Save runs once per entry, flushing after every key rather than once at the end.
            PlayerPrefs.Save();
         }
      	
         GetList(CONNECTION_KEY_HOST);
      }	
      
      private void SetList(string baseKey, List<ConnectionData> infoList) {
         Debug.Log($"{TAG} SetList before count : {infoList.Count}");

         if (infoList.Count < 1) {
            Debug.LogError($"{TAG} SetList no data");
            return;
         }

         for (var i = 0; i < infoList.Count; i++) {
            var key = $"{baseKey}_{i}";
            var strHostPort = infoList[i].Host + "_" + infoList[i].Port;
            PlayerPrefs.SetString(key, strHostPort);
            PlayerPrefs.Save();
         }
      	
         GetList(CONNECTION_KEY_HOST);
      }

      private void OnItemClicked(int index) {
         // The list is re-read on each click, so the index refers to the stored order, which
         // matches the rows from the last ShowList unless storage changed since.
         var data = GetList(CONNECTION_KEY_HOST)?[index];
         if (data != null) {
            inputHost.text = data.Host.Trim();
            inputPort.text = data.Port.Trim();
         }
         else {
            Debug.LogError($"{TAG} OnItemClicked {index} data NULL");
         }
         
         this.HideList();
      }

      private List<ConnectionData> ToListFromSet(HashSet<string> hs) {
         if (hs.Count > 0) {
            var connectionDatas = new List<ConnectionData>();
            foreach (var data in hs) {
               var split = data.SplitString('_');
               // Text that does not yield at least two pieces is dropped, instead of getting
               // defaults as in GetList.
               if (split.Length > 1) {
                  var info = new ConnectionData {
                     Host = split[0],
                     Port = split[1],
                  };
                  connectionDatas.Add(info);
               }
            }

            return connectionDatas;
         }

         // Null comes back only for an empty set; TrimList calls this only when the list has
         // entries.
         return null;
      }
   }
}
