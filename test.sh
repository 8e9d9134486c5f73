#!/usr/bin/env bash
# Builds the program, starts the local servers from stubs/ and runs the tests under Xvfb where there is no display.
# Ends with a line "N passed, N failed"; exits non-zero when a test fails.
set -u
cd "$(dirname "$0")"
dotnet build tests/Tests.csproj -nologo -v q -clp:ErrorsOnly || exit 1
stubs/servers.sh start || exit 1
runner=${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
home=$(mktemp -d)
mkdir -p "$home/.local/share"
xvfb=()
[ -n "${DISPLAY:-}" ] || xvfb=(xvfb-run -a -s "-screen 0 1280x1024x24")
HOME=$home timeout 1200 "${xvfb[@]}" mono "$runner" tests/bin/Debug/net48/Tests.dll -parallel none -noshadow | tee "$home/out.txt"
summary=$(grep -oE "Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+" "$home/out.txt" | tail -1)
read -r total errors failed skipped <<<"$(grep -oE "[0-9]+" <<<"$summary" | tr '\n' ' ')"
total=${total:-0} errors=${errors:-0} failed=${failed:-0} skipped=${skipped:-0}
echo "$((total - errors - failed - skipped)) passed, $((failed + errors)) failed, $skipped skipped"
[ "$total" -gt 0 ] && [ "$((failed + errors))" -eq 0 ]
