#!/usr/bin/env bash
# Stand-in for the SharePoint web front end: builds the host site in .site/www from the built parts and serves it
# with fastcgi-mono-server4 behind nginx on http://127.0.0.1:8380/ (run ./build-and-test.sh or dotnet build first).
set -euo pipefail
root=$(cd "$(dirname "$0")/../.." && pwd)
site=$root/.site
www=$site/www
templates=$www/_CONTROLTEMPLATES
mkdir -p "$www/bin" "$templates/VALDATRO.TaxonomyUploader/TaxonomyImporter" "$site/eventlog" "$site/tmp"
cp "$root"/stubs/HostSite/{web.config,*.aspx,refinement.xml} "$www/"
find "$root"/00[1-6]_* -path '*/bin/Debug/net48/*.dll' -exec cp {} "$www/bin/" \;
cp "$root"/004_VALDATROTaxonomyUploader/src/VALDATRO.TaxonomyUploader/TaxonomyImporter/TaxonomyImporterUserControl.ascx "$templates/VALDATRO.TaxonomyUploader/TaxonomyImporter/"
cp "$root"/006_VALDATROCustomFieldTypes/src/VALDATRO.CustomFieldTypes/AdvancedComputedFieldEditor.ascx "$templates/"
[ -f "$site/state.xml" ] || cp "$root/stubs/HostSite/seed-state.xml" "$site/state.xml"
sed "s|@SITE@|$site|g" "$root/stubs/HostSite/nginx.conf" > "$site/nginx.conf"

pkill -f fastcgi-mono-server4 || true
pkill -f "nginx -c .*/.site/nginx.conf" || true
sleep 1
cd "$site"
MONO_EVENTLOG_TYPE=local:$site/eventlog SP_STATE_FILE=$site/state.xml \
    nohup fastcgi-mono-server4 /applications=/:"$www" /socket=tcp:127.0.0.1:9380 > "$site/fastcgi.log" 2>&1 &
nginx -c "$site/nginx.conf"
for i in $(seq 60); do
    curl -sf -o /dev/null http://127.0.0.1:8380/Default.aspx && { echo "host site: http://127.0.0.1:8380/"; exit 0; }
    sleep 2
done
echo "host site did not start; see $site/fastcgi.log" >&2
exit 1
