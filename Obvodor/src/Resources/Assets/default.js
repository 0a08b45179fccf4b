// Script of the Bible, readings and catechism pages shown in web views: once the page is laid out, the
// element named in the address's #hash (a verse's citation) is scrolled to the top.
window.addEventListener('load', function () {
    var target = location.hash && document.getElementById(location.hash.substring(1));
    if (target) {
        target.scrollIntoView();
    }
});
