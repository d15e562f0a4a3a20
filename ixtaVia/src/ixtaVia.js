// Folder-level script for Adobe Reader's Javascripts folder, where RunOnce installs it.
// The print copy stamped by ixtaVia calls trustedSilentPrint(this, pp, from, to, qsize): pages
// from..to (zero-based) are printed silently with pp, in print jobs of qsize pages when qsize > 0
// or else in one job; closing the document then ends ixtaVia's wait for the reader.
var trustedSilentPrint = app.trustedFunction(function (doc, pp, from, to, qsize) {
    app.beginPriv();
    var size = qsize > 0 ? qsize : to - from + 1;
    for (var page = from; page <= to; page += size) {
        pp.firstPage = page;
        pp.lastPage = Math.min(page + size - 1, to);
        doc.print(pp);
    }
    app.endPriv();
    doc.closeDoc();
});
