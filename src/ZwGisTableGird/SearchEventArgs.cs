/*
 * Event arguments that carry a search box's text; SearchText starts null.
 */
using System;

namespace ZwGisTableGird
{
    /// <summary>
    /// 用于搜索框事件触发传递参数
    /// </summary>
    public class SearchEventArgs : EventArgs
    {
        public SearchEventArgs
        (){
            
        }
        public String SearchText { get; set; }
    }
}
