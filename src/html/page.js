// Shared by the pages: calls a js* method of the window (window.external) and shows its reply.
function $(id) { return document.getElementById(id); }
function val(id) { return $(id) ? $(id).value : ""; }
function show(reply) { $("out").innerText = reply === undefined ? "(无返回)" : reply; return reply; }
function call(name, args) {
    var ext = window.external, r;
    args = args || [];
    if (args.length == 0) r = ext[name]();
    else if (args.length == 1) r = ext[name](args[0]);
    else r = ext[name](args[0], args[1]);
    return show(r);
}
function parse(reply) { return JSON.parse(reply); }
// Each entry: [method, ids of the inputs that give its arguments ("#id": a number)]; one
// button each.
function buttons(list) {
    var html = "";
    for (var i = 0; i < list.length; i++) {
        html += "<button onclick='callWith(" + i + ")'>" + list[i][0] + "</button> ";
    }
    $("btns").innerHTML = html;
    window.callWith = function (i) {
        var ids = list[i][1] || [], args = [];
        for (var j = 0; j < ids.length; j++) {
            var id = ids[j];
            args.push(id.charAt(0) == "#" ? parseInt(val(id.substring(1)), 10) : val(id));
        }
        call(list[i][0], args);
    };
}
// Hands a js* reply back to the window that opened this page (the dialog then closes).
function finish(reply) {
    var r = parse(reply);
    window.external.jsCallFinish(r.stat, r.errcode || "", r.msg || "", r.data == null ? "" : String(r.data));
}
