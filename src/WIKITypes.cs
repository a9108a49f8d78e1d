/*
 * Two wiki operation kinds, adding a section or changing a page, with the values 0 and 1.
 */
using System.Net.Mail;

namespace WELDEREN
{
    public enum WIKITypes
    {
        WIKI_ADD_SECTION,
        WIKI_CHANGE_PAGE
    }

}
