/*
 * Switches between parallel arrays of tab buttons and content panels. SwitchTab shows only the
 * panel at the chosen index and sets each tab Animator's "active" flag to match. The index is
 * kept, so re-enabling the object restores the same tab.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuavoTo {
	public class ScrollViewManager : MonoBehaviour {
		void Start() {
		}

		void Update() {
		}
	}

    public class TabManager : MonoBehaviour
    {
        [SerializeField] private Button[] tabs;
        [SerializeField] private GameObject[] contents;
        private int tabIndex = 0;

        void Start()
        {
            // onClick登録
            for (int i = 0; i < tabs.Length; i++)
            {
                // The copy is needed because a for loop shares one variable across iterations;
                // capturing i directly would make every listener call SwitchTab(tabs.Length).
                int local_i = i;
                tabs[i].onClick.AddListener(() => SwitchTab(local_i));
            }
            SwitchTab(this.tabIndex);
        }

        void OnEnable() {
            SwitchTab(this.tabIndex);
        }

        public void SwitchTab(int index)
        {
            tabIndex = index;
            for (int i = 0; i < tabs.Length; i++) {
                Animator ani = tabs[i].gameObject.GetComponent<Animator>();
                // contents needs at least as many entries as tabs, since it is indexed by the same
                // i.
                contents[i].SetActive( i == index);
                ani.SetBool("active", i == index);
            }
        }

        // Update is called once per frame
        void Update()
        {
        }
    }

	public class TopScrollRect : ScrollRect {

	}
}
